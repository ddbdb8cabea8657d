namespace Bravaza.Providers.StoreService
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://schema.bravaza.example/storeservice/v2", ConfigurationName = "StoreService.StoreService_v2_0")]
    public interface StoreService_v2_0
    {
        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        getStoresResponse getStores(getStoresRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        getStoresFullResponse getStoresFull(getStoresFullRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        createStoreResponse createStore(createStoreRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        removeStoreResponse removeStore(removeStoreRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        addKeyResponse addKey(addKeyRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        addUsersResponse addUsers(addUsersRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        removeUsersResponse removeUsers(removeUsersRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        changePoliciesResponse changePolicies(changePoliciesRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        changeStorePropertiesResponse changeStoreProperties(changeStorePropertiesRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        changeStoreUserPropertiesResponse changeStoreUserProperties(changeStoreUserPropertiesRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        addSecretsResponse addSecrets(addSecretsRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        getSecretsResponse getSecrets(getSecretsRequest request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://schema.bravaza.example/storeservice/v2.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        joinStoreResponse joinStore(joinStoreRequest request);
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://schema.bravaza.example/store/v2")]
    public enum StoreType
    {
        ALL,
        PERSONAL,
        SHARED,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://schema.bravaza.example/store/v2")]
    public enum StoreUserType
    {
        OWNER,
        PARTAKER,
    }
}
