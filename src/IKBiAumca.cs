/*
 * Declares the COM-visible contract, under a fixed interface identifier, that COM clients bind to.
 * It has a setup call taking two strings and several operations that mostly pass loosely typed
 * object values, which the implementation casts to object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiAumcaBD
{

    [Guid("6870F6FB-2AA7-4CE3-84E1-590B8A5AA310")]
    [ComVisible(true)]
    public interface IKBiAumca {

        void Set_Appserver(string valueA, string valueB);
        #region Funciones
        /// <summary>
        /// Returns an int status; when the implementation replays this call after reconnecting, it
        /// treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int ManejoTransac(object pDataIn, out object pDataOut, out string pStError);
        #endregion
    }
}
