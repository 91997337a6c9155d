namespace KNmZenbeliaBD.ServiceReference {

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmZenbeliaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IKNmZenbeliaWCF {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_ApplyUpdatesResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_GetRecordsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_DataRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_DataRequest(string ProviderName, object[] Data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_GetParams", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_GetParamsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetParams(string ProviderName, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_RowRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AS_Execute", ReplyAction="http://kactus/IKNmZenbeliaWCF/AS_ExecuteResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/ProgramLogin", ReplyAction="http://kactus/IKNmZenbeliaWCF/ProgramLoginResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/Generic", ReplyAction="http://kactus/IKNmZenbeliaWCF/GenericResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmZenbeliaWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmZenbeliaWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmZenbeliaWCF/BuscarPathProgramaArregloResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/GenerarRMT", ReplyAction="http://kactus/IKNmZenbeliaWCF/GenerarRMTResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int GenerarRMT(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmZenbeliaWCF/AsignaEmpresaResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AsignaEmpresa(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmZenbeliaWCF/EjecutarSQLResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/InsertarRegistros", ReplyAction="http://kactus/IKNmZenbeliaWCF/InsertarRegistrosResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int InsertarRegistros(object[] pDataIn, out object[] pDataOut, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmZenbeliaWCF/ExecRemoteFunction", ReplyAction="http://kactus/IKNmZenbeliaWCF/ExecRemoteFunctionResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError);
    
}
}
