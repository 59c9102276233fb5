/*
 * COM-visible contract, with a fixed Guid for registration, for the calls a COM client makes on
 * KNmCacti. Set_Appserver must run first, because it builds the service channel that the other
 * methods use.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmCactiBD 
{
    [ComVisible(true)]
    [Guid("2F450519-73EB-4E06-BFD7-ECAF284F8CC5")]
    public interface IKNmCacti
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
