/*
 * Declares the WCF service contract that the COM wrapper calls through its com proxy, with one
 * operation for each COM operation and object[] in place of most COM object arguments. Each
 * operation's Action and ReplyAction must match the service's. SessionMode.Required binds each
 * proxy channel to one session, so a channel created when the wrapper reconnects starts a new
 * session.
 */
namespace KAcPamafBD.ServiceReference {
    /// <summary>
    /// ConfigurationName is the contract name that an endpoint entry in the client configuration
    /// must use to be matched to this interface.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKAcPamafWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKAcPamafWCF {
        
        /// <summary>
        /// ServiceKnownType(object[]) declares object arrays as a type the serializer must accept
        /// where a parameter or result is typed object, such as Delta, OwnerData or the result
        /// here.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKAcPamafWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref object[] here, which is why the wrapper wraps a single value into a
        /// one-element array. RecsOut and the updated Params come back in the reply message.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_GetRecords", ReplyAction="http://kactus/IKAcPamafWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_DataRequest", ReplyAction="http://kactus/IKAcPamafWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Along with BuscarFechaServidor and ActualizarSalidas, this operation has no object[]
        /// known-type declaration, although its result is typed object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKAcPamafWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_GetParams", ReplyAction="http://kactus/IKAcPamafWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_RowRequest", ReplyAction="http://kactus/IKAcPamafWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Unlike AS_GetRecords, AS_Execute keeps Params typed object, so the wrapper passes its
        /// ref Params through without building an array.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AS_Execute", ReplyAction="http://kactus/IKAcPamafWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns a status code that the wrapper compares to 1 after a reconnection; the out array
        /// and error text travel back in the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/ProgramLogin", ReplyAction="http://kactus/IKAcPamafWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/Generic", ReplyAction="http://kactus/IKAcPamafWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Returns a DateTime directly, so the wrapper passes the service's value on without
        /// conversion.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKAcPamafWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/ActualizarSalidas", ReplyAction="http://kactus/IKAcPamafWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKAcPamafWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/GenerarRMT", ReplyAction="http://kactus/IKAcPamafWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/AsignaEmpresa", ReplyAction="http://kactus/IKAcPamafWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Like ProgramLogin and GenerarReporte, this returns an int status with an out array and
        /// an out error text, which the wrapper copies into its COM out parameters.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/EjecutarSQL", ReplyAction="http://kactus/IKAcPamafWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcPamafWCF/GenerarReporte", ReplyAction="http://kactus/IKAcPamafWCF/GenerarReporteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarReporte(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
