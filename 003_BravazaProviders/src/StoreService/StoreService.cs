namespace Bravaza.Providers.StoreService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class StoreService_v2_0Client : System.ServiceModel.ClientBase<StoreService_v2_0>, StoreService_v2_0 {
        
        public StoreService_v2_0Client() {
        }
        
        public StoreService_v2_0Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StoreService_v2_0Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StoreService_v2_0Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StoreService_v2_0Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.getStoresResponse StoreService.StoreService_v2_0.getStores(StoreService.getStoresRequest request) {
            return base.Channel.getStores(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.getStoresFullResponse StoreService.StoreService_v2_0.getStoresFull(StoreService.getStoresFullRequest request) {
            return base.Channel.getStoresFull(request);
        }
        
        public Store[] getStoresFull(string sessionId, StoreService.StoreType type, string[] storeGuids) {
            StoreService.getStoresFullRequest inValue = new StoreService.getStoresFullRequest();
            inValue.sessionId = sessionId;
            inValue.type = type;
            inValue.storeGuids = storeGuids;
            StoreService.getStoresFullResponse retVal = ((StoreService.StoreService_v2_0)(this)).getStoresFull(inValue);
            return retVal.stores;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.createStoreResponse StoreService.StoreService_v2_0.createStore(StoreService.createStoreRequest request) {
            return base.Channel.createStore(request);
        }
        
        public StoreService.Store createStore(string sessionId, StoreService.Store store) {
            StoreService.createStoreRequest inValue = new StoreService.createStoreRequest();
            inValue.sessionId = sessionId;
            inValue.store = store;
            StoreService.createStoreResponse retVal = ((StoreService.StoreService_v2_0)(this)).createStore(inValue);
            return retVal.store;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.removeStoreResponse StoreService.StoreService_v2_0.removeStore(StoreService.removeStoreRequest request) {
            return base.Channel.removeStore(request);
        }
        
        public void removeStore(string sessionId, string storeGuid) {
            StoreService.removeStoreRequest inValue = new StoreService.removeStoreRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            ((StoreService.StoreService_v2_0)(this)).removeStore(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.addKeyResponse StoreService.StoreService_v2_0.addKey(StoreService.addKeyRequest request) {
            return base.Channel.addKey(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.addUsersResponse StoreService.StoreService_v2_0.addUsers(StoreService.addUsersRequest request) {
            return base.Channel.addUsers(request);
        }
        
        public StoreService.Store addUsers(string sessionId, string storeGuid, StoreService.StoreUser[] storeUsers) {
            StoreService.addUsersRequest inValue = new StoreService.addUsersRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            inValue.storeUsers = storeUsers;
            StoreService.addUsersResponse retVal = ((StoreService.StoreService_v2_0)(this)).addUsers(inValue);
            return retVal.store;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.removeUsersResponse StoreService.StoreService_v2_0.removeUsers(StoreService.removeUsersRequest request) {
            return base.Channel.removeUsers(request);
        }
        
        public StoreService.Store removeUsers(string sessionId, string storeGuid, string[] userGuids) {
            StoreService.removeUsersRequest inValue = new StoreService.removeUsersRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            inValue.userGuids = userGuids;
            StoreService.removeUsersResponse retVal = ((StoreService.StoreService_v2_0)(this)).removeUsers(inValue);
            return retVal.store;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.changePoliciesResponse StoreService.StoreService_v2_0.changePolicies(StoreService.changePoliciesRequest request) {
            return base.Channel.changePolicies(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.changeStorePropertiesResponse StoreService.StoreService_v2_0.changeStoreProperties(StoreService.changeStorePropertiesRequest request) {
            return base.Channel.changeStoreProperties(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.changeStoreUserPropertiesResponse StoreService.StoreService_v2_0.changeStoreUserProperties(StoreService.changeStoreUserPropertiesRequest request) {
            return base.Channel.changeStoreUserProperties(request);
        }
        
        public StoreService.Store changeStoreUserProperties(string sessionId, string storeGuid, string userGuid, StoreService.Property[] properties) {
            StoreService.changeStoreUserPropertiesRequest inValue = new StoreService.changeStoreUserPropertiesRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            inValue.userGuid = userGuid;
            inValue.properties = properties;
            StoreService.changeStoreUserPropertiesResponse retVal = ((StoreService.StoreService_v2_0)(this)).changeStoreUserProperties(inValue);
            return retVal.store;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.addSecretsResponse StoreService.StoreService_v2_0.addSecrets(StoreService.addSecretsRequest request) {
            return base.Channel.addSecrets(request);
        }
        
        public bool addSecrets(string sessionId, string storeGuid, string secretHash, StoreService.StoreSecret[] secrets) {
            StoreService.addSecretsRequest inValue = new StoreService.addSecretsRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            inValue.secretHash = secretHash;
            inValue.secrets = secrets;
            StoreService.addSecretsResponse retVal = ((StoreService.StoreService_v2_0)(this)).addSecrets(inValue);
            return retVal.added;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.getSecretsResponse StoreService.StoreService_v2_0.getSecrets(StoreService.getSecretsRequest request) {
            return base.Channel.getSecrets(request);
        }
        
        public StoreService.StoreSecret[] getSecrets(string sessionId, string secretHash) {
            StoreService.getSecretsRequest inValue = new StoreService.getSecretsRequest();
            inValue.sessionId = sessionId;
            inValue.secretHash = secretHash;
            StoreService.getSecretsResponse retVal = ((StoreService.StoreService_v2_0)(this)).getSecrets(inValue);
            return retVal.secrets;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreService.joinStoreResponse StoreService.StoreService_v2_0.joinStore(StoreService.joinStoreRequest request) {
            return base.Channel.joinStore(request);
        }
        
        public StoreService.Store joinStore(string sessionId, string storeGuid, string secretHash, byte[] signature, byte[][] secrets) {
            StoreService.joinStoreRequest inValue = new StoreService.joinStoreRequest();
            inValue.sessionId = sessionId;
            inValue.storeGuid = storeGuid;
            inValue.secretHash = secretHash;
            inValue.signature = signature;
            inValue.secrets = secrets;
            StoreService.joinStoreResponse retVal = ((StoreService.StoreService_v2_0)(this)).joinStore(inValue);
            return retVal.store;
        }
    }
}
