namespace Bravaza.Providers.StoreService {
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getStores", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getStoresRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StoreType type;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("storeGuids", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] storeGuids;
        
        public getStoresRequest() {
        }
        
        public getStoresRequest(string sessionId, StoreType type, string[] storeGuids) {
            this.sessionId = sessionId;
            this.type = type;
            this.storeGuids = storeGuids;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getStoresResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getStoresResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("stores", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store[] stores;
        
        public getStoresResponse() {
        }
        
        public getStoresResponse(Store[] stores) {
            this.stores = stores;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getStoresFull", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getStoresFullRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StoreType type;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("storeGuids", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] storeGuids;
        
        public getStoresFullRequest() {
        }
        
        public getStoresFullRequest(string sessionId, StoreType type, string[] storeGuids) {
            this.sessionId = sessionId;
            this.type = type;
            this.storeGuids = storeGuids;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getStoresFullResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getStoresFullResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("stores", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store[] stores;
        
        public getStoresFullResponse() {
        }
        
        public getStoresFullResponse(Store[] stores) {
            this.stores = stores;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createStore", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class createStoreRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public createStoreRequest() {
        }
        
        public createStoreRequest(string sessionId, Store store) {
            this.sessionId = sessionId;
            this.store = store;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createStoreResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class createStoreResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public createStoreResponse() {
        }
        
        public createStoreResponse(Store store) {
            this.store = store;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeStore", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class removeStoreRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        public removeStoreRequest() {
        }
        
        public removeStoreRequest(string sessionId, string storeGuid) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeStoreResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class removeStoreResponse {
        
        public removeStoreResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addKey", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        public addKeyRequest() {
        }
        
        public addKeyRequest(string sessionId, string storeGuid) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addKeyResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addKeyResponse {
        
        public addKeyResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addUsers", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addUsersRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("storeUsers", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StoreUser[] storeUsers;
        
        public addUsersRequest() {
        }
        
        public addUsersRequest(string sessionId, string storeGuid, StoreUser[] storeUsers) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
            this.storeUsers = storeUsers;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addUsersResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addUsersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public addUsersResponse() {
        }
        
        public addUsersResponse(Store store) {
            this.store = store;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeUsers", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class removeUsersRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("userGuids", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] userGuids;
        
        public removeUsersRequest() {
        }
        
        public removeUsersRequest(string sessionId, string storeGuid, string[] userGuids) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
            this.userGuids = userGuids;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeUsersResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class removeUsersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public removeUsersResponse() {
        }
        
        public removeUsersResponse(Store store) {
            this.store = store;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changePolicies", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changePoliciesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        public changePoliciesRequest() {
        }
        
        public changePoliciesRequest(string sessionId, string storeGuid) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changePoliciesResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changePoliciesResponse {
        
        public changePoliciesResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeStoreProperties", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changeStorePropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        public changeStorePropertiesRequest() {
        }
        
        public changeStorePropertiesRequest(string sessionId, string storeGuid) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeStorePropertiesResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changeStorePropertiesResponse {
        
        public changeStorePropertiesResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeStoreUserProperties", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changeStoreUserPropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("properties", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Property[] properties;
        
        public changeStoreUserPropertiesRequest() {
        }
        
        public changeStoreUserPropertiesRequest(string sessionId, string storeGuid, string userGuid, Property[] properties) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
            this.userGuid = userGuid;
            this.properties = properties;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeStoreUserPropertiesResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class changeStoreUserPropertiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public changeStoreUserPropertiesResponse() {
        }
        
        public changeStoreUserPropertiesResponse(Store store) {
            this.store = store;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addSecrets", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addSecretsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string secretHash;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("secrets", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StoreSecret[] secrets;
        
        public addSecretsRequest() {
        }
        
        public addSecretsRequest(string sessionId, string storeGuid, string secretHash, StoreSecret[] secrets) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
            this.secretHash = secretHash;
            this.secrets = secrets;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addSecretsResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class addSecretsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool added;
        
        public addSecretsResponse() {
        }
        
        public addSecretsResponse(bool added) {
            this.added = added;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSecrets", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getSecretsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string secretHash;
        
        public getSecretsRequest() {
        }
        
        public getSecretsRequest(string sessionId, string secretHash) {
            this.sessionId = sessionId;
            this.secretHash = secretHash;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSecretsResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class getSecretsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("secrets", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StoreSecret[] secrets;
        
        public getSecretsResponse() {
        }
        
        public getSecretsResponse(StoreSecret[] secrets) {
            this.secrets = secrets;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="joinStore", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class joinStoreRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string storeGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string secretHash;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] signature;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=4)]
        [System.Xml.Serialization.XmlElementAttribute("secrets", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[][] secrets;
        
        public joinStoreRequest() {
        }
        
        public joinStoreRequest(string sessionId, string storeGuid, string secretHash, byte[] signature, byte[][] secrets) {
            this.sessionId = sessionId;
            this.storeGuid = storeGuid;
            this.secretHash = secretHash;
            this.signature = signature;
            this.secrets = secrets;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="joinStoreResponse", WrapperNamespace="http://schema.bravaza.example/storeservice/v2.0", IsWrapped=true)]
    public class joinStoreResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schema.bravaza.example/storeservice/v2.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Store store;
        
        public joinStoreResponse() {
        }
        
        public joinStoreResponse(Store store) {
            this.store = store;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.bravaza.example/store/v2")]
    public class Store : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string storeGuidField;
        
        private StoreType typeField;
        
        private string versionField;
        
        private KeyPair[] keyPairsField;
        
        private Property[] propertiesField;
        
        private StoreUser[] storeUsersField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string storeGuid {
            get {
                return this.storeGuidField;
            }
            set {
                this.storeGuidField = value;
                this.RaisePropertyChanged("storeGuid");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public StoreType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("version");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("keyPairs", Order=3)]
        public KeyPair[] keyPairs {
            get {
                return this.keyPairsField;
            }
            set {
                this.keyPairsField = value;
                this.RaisePropertyChanged("keyPairs");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("properties", Order=4)]
        public Property[] properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
                this.RaisePropertyChanged("properties");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("storeUsers", Order=5)]
        public StoreUser[] storeUsers {
            get {
                return this.storeUsersField;
            }
            set {
                this.storeUsersField = value;
                this.RaisePropertyChanged("storeUsers");
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.bravaza.example/store/v2")]
    public class KeyPair : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string publicKeyField;
        
        private byte[] keyContainerField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string publicKey {
            get {
                return this.publicKeyField;
            }
            set {
                this.publicKeyField = value;
                this.RaisePropertyChanged("publicKey");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] keyContainer {
            get {
                return this.keyContainerField;
            }
            set {
                this.keyContainerField = value;
                this.RaisePropertyChanged("keyContainer");
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.bravaza.example/store/v2")]
    public class StoreSecret : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int keyIndexField;
        
        private byte[] keyContainerField;
        
        private byte[] secretField;
        
        private string storeGuidField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int keyIndex {
            get {
                return this.keyIndexField;
            }
            set {
                this.keyIndexField = value;
                this.RaisePropertyChanged("keyIndex");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] keyContainer {
            get {
                return this.keyContainerField;
            }
            set {
                this.keyContainerField = value;
                this.RaisePropertyChanged("keyContainer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=2)]
        public byte[] secret {
            get {
                return this.secretField;
            }
            set {
                this.secretField = value;
                this.RaisePropertyChanged("secret");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string storeGuid {
            get {
                return this.storeGuidField;
            }
            set {
                this.storeGuidField = value;
                this.RaisePropertyChanged("storeGuid");
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.bravaza.example/store/v2")]
    public class StoreUser : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string storeUserGuidField;
        
        private StoreUserType typeField;
        
        private byte[][] secretsField;
        
        private Property[] propertiesField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string storeUserGuid {
            get {
                return this.storeUserGuidField;
            }
            set {
                this.storeUserGuidField = value;
                this.RaisePropertyChanged("storeUserGuid");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public StoreUserType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("secrets", DataType="base64Binary", Order=2)]
        public byte[][] secrets {
            get {
                return this.secretsField;
            }
            set {
                this.secretsField = value;
                this.RaisePropertyChanged("secrets");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("properties", Order=3)]
        public Property[] properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
                this.RaisePropertyChanged("properties");
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.bravaza.example/store/v2")]
    public class Property : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string keyField;
        
        private string valueField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
                this.RaisePropertyChanged("key");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("value");
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
