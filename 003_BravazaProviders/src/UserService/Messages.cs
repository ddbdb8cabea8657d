namespace Bravaza.Providers.UserService {
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string guid;
        
        public getUser() {
        }
        
        public getUser(string sessionId, string guid) {
            this.sessionId = sessionId;
            this.guid = guid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User user;
        
        public getUserResponse() {
        }
        
        public getUserResponse(User user) {
            this.user = user;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUsers", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getUsers {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("guids", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] guids;
        
        public getUsers() {
        }
        
        public getUsers(string sessionId, string[] guids) {
            this.sessionId = sessionId;
            this.guids = guids;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUsersResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getUsersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("users", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User[] users;
        
        public getUsersResponse() {
        }
        
        public getUsersResponse(User[] users) {
            this.users = users;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSessionUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSessionUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getSessionUser() {
        }
        
        public getSessionUser(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSessionUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSessionUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User user;
        
        public getSessionUserResponse() {
        }
        
        public getSessionUserResponse(User user) {
            this.user = user;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createCustomer", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class createCustomer {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Customer customer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User user;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] privateKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string passwordHash;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=4)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string csr;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=5)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool sendEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=6)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string token;
        
        public createCustomer() {
        }
        
        public createCustomer(Customer customer, User user, byte[] privateKey, string passwordHash, string csr, bool sendEmail, string token) {
            this.customer = customer;
            this.user = user;
            this.privateKey = privateKey;
            this.passwordHash = passwordHash;
            this.csr = csr;
            this.sendEmail = sendEmail;
            this.token = token;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createCustomerResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class createCustomerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Customer result;
        
        public createCustomerResponse() {
        }
        
        public createCustomerResponse(Customer result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User user;
        
        public updateUser() {
        }
        
        public updateUser(string sessionId, User user) {
            this.sessionId = sessionId;
            this.user = user;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateUserResponse {
        
        public updateUserResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class findUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserFilter userFilter;
        
        public findUser() {
        }
        
        public findUser(string sessionId, UserFilter userFilter) {
            this.sessionId = sessionId;
            this.userFilter = userFilter;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class findUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("users", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User[] users;
        
        public findUserResponse() {
        }
        
        public findUserResponse(User[] users) {
            this.users = users;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addInvitations", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class addInvitations {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("invitations", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserInvitation[] invitations;
        
        public addInvitations() {
        }
        
        public addInvitations(string sessionId, UserInvitation[] invitations) {
            this.sessionId = sessionId;
            this.invitations = invitations;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="addInvitationsResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class addInvitationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("warnings", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FailedUserInvitation[] warnings;
        
        public addInvitationsResponse() {
        }
        
        public addInvitationsResponse(FailedUserInvitation[] warnings) {
            this.warnings = warnings;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="inviteUserToCustomer", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class inviteUserToCustomer {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("invitations", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserInvitation[] invitations;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool addContactRelations;
        
        public inviteUserToCustomer() {
        }
        
        public inviteUserToCustomer(string sessionId, UserInvitation[] invitations, bool addContactRelations) {
            this.sessionId = sessionId;
            this.invitations = invitations;
            this.addContactRelations = addContactRelations;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="inviteUserToCustomerResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class inviteUserToCustomerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("warnings", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FailedUserInvitation[] warnings;
        
        public inviteUserToCustomerResponse() {
        }
        
        public inviteUserToCustomerResponse(FailedUserInvitation[] warnings) {
            this.warnings = warnings;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSecretQuestion", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSecretQuestion {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string email;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool initiatePasswordRecovery;
        
        public getSecretQuestion() {
        }
        
        public getSecretQuestion(string email, bool initiatePasswordRecovery) {
            this.email = email;
            this.initiatePasswordRecovery = initiatePasswordRecovery;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSecretQuestionResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSecretQuestionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SecretQuestionResult result;
        
        public getSecretQuestionResponse() {
        }
        
        public getSecretQuestionResponse(SecretQuestionResult result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="confirmTemporaryKey", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class confirmTemporaryKey {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string email;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string temporaryKey;
        
        public confirmTemporaryKey() {
        }
        
        public confirmTemporaryKey(string email, string temporaryKey) {
            this.email = email;
            this.temporaryKey = temporaryKey;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="confirmTemporaryKeyResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class confirmTemporaryKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ConfirmTemporaryKeyResult result;
        
        public confirmTemporaryKeyResponse() {
        }
        
        public confirmTemporaryKeyResponse(ConfirmTemporaryKeyResult result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeTemporaryKey", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class removeTemporaryKey {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string email;
        
        public removeTemporaryKey() {
        }
        
        public removeTemporaryKey(string email) {
            this.email = email;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeTemporaryKeyResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class removeTemporaryKeyResponse {
        
        public removeTemporaryKeyResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updatePrivateKey", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updatePrivateKey {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] privateKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string passwordHash;
        
        public updatePrivateKey() {
        }
        
        public updatePrivateKey(string sessionId, byte[] privateKey, string passwordHash) {
            this.sessionId = sessionId;
            this.privateKey = privateKey;
            this.passwordHash = passwordHash;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updatePrivateKeyResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updatePrivateKeyResponse {
        
        public updatePrivateKeyResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateRecoveryKey", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateRecoveryKey {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] recoveryKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string secretQuestion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] answerHash;
        
        public updateRecoveryKey() {
        }
        
        public updateRecoveryKey(string sessionId, byte[] recoveryKey, string secretQuestion, byte[] answerHash) {
            this.sessionId = sessionId;
            this.recoveryKey = recoveryKey;
            this.secretQuestion = secretQuestion;
            this.answerHash = answerHash;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateRecoveryKeyResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateRecoveryKeyResponse {
        
        public updateRecoveryKeyResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPrivateKey", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getPrivateKey {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int number;
        
        public getPrivateKey() {
        }
        
        public getPrivateKey(string sessionId, int number) {
            this.sessionId = sessionId;
            this.number = number;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPrivateKeyResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getPrivateKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte[] privateKey;
        
        public getPrivateKeyResponse() {
        }
        
        public getPrivateKeyResponse(byte[] privateKey) {
            this.privateKey = privateKey;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createCertificate", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class createCertificate {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string csr;
        
        public createCertificate() {
        }
        
        public createCertificate(string sessionId, string csr) {
            this.sessionId = sessionId;
            this.csr = csr;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createCertificateResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class createCertificateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string certificate;
        
        public createCertificateResponse() {
        }
        
        public createCertificateResponse(string certificate) {
            this.certificate = certificate;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="login", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class login {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string deviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string deviceType;
        
        public login() {
        }
        
        public login(string userGuid, string deviceId, string deviceType) {
            this.userGuid = userGuid;
            this.deviceId = deviceId;
            this.deviceType = deviceType;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="loginResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class loginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LoginResult result;
        
        public loginResponse() {
        }
        
        public loginResponse(LoginResult result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="logout", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class logout {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public logout() {
        }
        
        public logout(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="logoutResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class logoutResponse {
        
        public logoutResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="passwordLogin", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class passwordLogin {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string email;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string passwordHash;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string deviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string deviceType;
        
        public passwordLogin() {
        }
        
        public passwordLogin(string email, string passwordHash, string deviceId, string deviceType) {
            this.email = email;
            this.passwordHash = passwordHash;
            this.deviceId = deviceId;
            this.deviceType = deviceType;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="passwordLoginResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class passwordLoginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PasswordLoginResult result;
        
        public passwordLoginResponse() {
        }
        
        public passwordLoginResponse(PasswordLoginResult result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getInvitations", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getInvitations {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getInvitations() {
        }
        
        public getInvitations(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getInvitationsResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getInvitationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("invitations", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Invitation[] invitations;
        
        public getInvitationsResponse() {
        }
        
        public getInvitationsResponse(Invitation[] invitations) {
            this.invitations = invitations;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="revokeInvitation", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class revokeInvitation {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string message;
        
        public revokeInvitation() {
        }
        
        public revokeInvitation(string sessionId, string code, string message) {
            this.sessionId = sessionId;
            this.code = code;
            this.message = message;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="revokeInvitationResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class revokeInvitationResponse {
        
        public revokeInvitationResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="checkAndResolveCustomer", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class checkAndResolveCustomer {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string email;
        
        public checkAndResolveCustomer() {
        }
        
        public checkAndResolveCustomer(string email) {
            this.email = email;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="checkAndResolveCustomerResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class checkAndResolveCustomerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ResolvedCustomer result;
        
        public checkAndResolveCustomerResponse() {
        }
        
        public checkAndResolveCustomerResponse(ResolvedCustomer result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="checkAuthorizationCode", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class checkAuthorizationCode {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string token;
        
        public checkAuthorizationCode() {
        }
        
        public checkAuthorizationCode(string token) {
            this.token = token;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="checkAuthorizationCodeResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class checkAuthorizationCodeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CheckedAuthorizationCode result;
        
        public checkAuthorizationCodeResponse() {
        }
        
        public checkAuthorizationCodeResponse(CheckedAuthorizationCode result) {
            this.result = result;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPreferences", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getPreferences {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getPreferences() {
        }
        
        public getPreferences(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPreferencesResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getPreferencesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("preferences", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Preference[] preferences;
        
        public getPreferencesResponse() {
        }
        
        public getPreferencesResponse(Preference[] preferences) {
            this.preferences = preferences;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="setPreferences", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class setPreferences {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("preferences", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserPreference[] preferences;
        
        public setPreferences() {
        }
        
        public setPreferences(string sessionId, UserPreference[] preferences) {
            this.sessionId = sessionId;
            this.preferences = preferences;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="setPreferencesResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class setPreferencesResponse {
        
        public setPreferencesResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="revertToDefaultPreferences", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class revertToDefaultPreferences {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public revertToDefaultPreferences() {
        }
        
        public revertToDefaultPreferences(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="revertToDefaultPreferencesResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class revertToDefaultPreferencesResponse {
        
        public revertToDefaultPreferencesResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getDevices", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getDevices {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getDevices() {
        }
        
        public getDevices(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getDevicesResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getDevicesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("devices", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DeviceInfo[] devices;
        
        public getDevicesResponse() {
        }
        
        public getDevicesResponse(DeviceInfo[] devices) {
            this.devices = devices;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="unlinkDevices", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class unlinkDevices {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("deviceIds", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] deviceIds;
        
        public unlinkDevices() {
        }
        
        public unlinkDevices(string sessionId, string[] deviceIds) {
            this.sessionId = sessionId;
            this.deviceIds = deviceIds;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="unlinkDevicesResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class unlinkDevicesResponse {
        
        public unlinkDevicesResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateDevice", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateDevice {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Device device;
        
        public updateDevice() {
        }
        
        public updateDevice(string sessionId, Device device) {
            this.sessionId = sessionId;
            this.device = device;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateDeviceResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class updateDeviceResponse {
        
        public updateDeviceResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSubscriptionPlans", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSubscriptionPlans {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getSubscriptionPlans() {
        }
        
        public getSubscriptionPlans(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSubscriptionPlansResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSubscriptionPlansResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("subscriptionPlans", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SubscriptionPlan[] subscriptionPlans;
        
        public getSubscriptionPlansResponse() {
        }
        
        public getSubscriptionPlansResponse(SubscriptionPlan[] subscriptionPlans) {
            this.subscriptionPlans = subscriptionPlans;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSubscriptionPlan", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSubscriptionPlan {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        public getSubscriptionPlan() {
        }
        
        public getSubscriptionPlan(string sessionId) {
            this.sessionId = sessionId;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getSubscriptionPlanResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class getSubscriptionPlanResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SubscriptionPlan subscriptionPlan;
        
        public getSubscriptionPlanResponse() {
        }
        
        public getSubscriptionPlanResponse(SubscriptionPlan subscriptionPlan) {
            this.subscriptionPlan = subscriptionPlan;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeSubscriptionPlan", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class changeSubscriptionPlan {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string guid;
        
        public changeSubscriptionPlan() {
        }
        
        public changeSubscriptionPlan(string sessionId, string guid) {
            this.sessionId = sessionId;
            this.guid = guid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeSubscriptionPlanResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class changeSubscriptionPlanResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SubscriptionPlan subscriptionPlan;
        
        public changeSubscriptionPlanResponse() {
        }
        
        public changeSubscriptionPlanResponse(SubscriptionPlan subscriptionPlan) {
            this.subscriptionPlan = subscriptionPlan;
        }
    }
}
