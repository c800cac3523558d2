namespace KSlKitinBD.ServiceReference {    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKSlKitinWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKSlKitinWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKSlKitinWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_GetRecords", ReplyAction="http://kactus/IKSlKitinWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);


        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_DataRequest", ReplyAction="http://kactus/IKSlKitinWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKSlKitinWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_GetParams", ReplyAction="http://kactus/IKSlKitinWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_RowRequest", ReplyAction="http://kactus/IKSlKitinWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);


        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AS_Execute", ReplyAction="http://kactus/IKSlKitinWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);


        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/ProgramLogin", ReplyAction="http://kactus/IKSlKitinWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/Generic", ReplyAction="http://kactus/IKSlKitinWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKSlKitinWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/ActualizarSalidas", ReplyAction="http://kactus/IKSlKitinWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKSlKitinWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);


        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/GenerarRMT", ReplyAction="http://kactus/IKSlKitinWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);


        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/AsignaEmpresa", ReplyAction="http://kactus/IKSlKitinWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);


        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSlKitinWCF/EjecutarSQL", ReplyAction="http://kactus/IKSlKitinWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
