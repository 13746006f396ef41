/*
 * Fixed COM contract, identified by its Guid, that KGnWayud implements for COM clients. Its
 * methods take and return loosely typed object values, which KGnWayud casts to object arrays and
 * forwards to a remote service over WCF.
 */
using System;
using System.Runtime.InteropServices;
namespace KGnWayudBD
{
    [ComVisible(true)]
    [Guid("7BF00FF2-66D7-4C7C-AAF2-5B7EE1C5768D")]
    public interface IKGnWayud
    { 
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
