using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using KGnWayudBD;
namespace KGnWayudBD.ServiceReference
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnWayudWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKGnWayudWCF
    {
        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnWayudWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnWayudWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnWayudWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnWayudWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnWayudWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnWayudWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AS_Execute", ReplyAction = "http://kactus/IKGnWayudWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnWayudWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/Generic", ReplyAction = "http://kactus/IKGnWayudWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnWayudWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnWayudWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnWayudWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnWayudWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnWayudWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContractAttribute(Action = "http://kactus/IKGnWayudWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnWayudWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
