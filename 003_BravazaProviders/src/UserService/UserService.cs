namespace Bravaza.Providers.UserService {
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="verifyEmail", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class verifyEmail {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string guid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string token;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public VerifyEmailTokenType type;
        
        public verifyEmail() {
        }
        
        public verifyEmail(string guid, string token, VerifyEmailTokenType type) {
            this.guid = guid;
            this.token = token;
            this.type = type;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="verifyEmailResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class verifyEmailResponse {
        
        public verifyEmailResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="deleteUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class deleteUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userGuid;
        
        public deleteUser() {
        }
        
        public deleteUser(string sessionId, string userGuid) {
            this.sessionId = sessionId;
            this.userGuid = userGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="deleteUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class deleteUserResponse {
        
        public deleteUserResponse() {
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="requestDeleteUser", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class requestDeleteUser {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userGuid;
        
        public requestDeleteUser() {
        }
        
        public requestDeleteUser(string sessionId, string userGuid) {
            this.sessionId = sessionId;
            this.userGuid = userGuid;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="requestDeleteUserResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class requestDeleteUserResponse {
        
        public requestDeleteUserResponse() {
        }
    }    
   
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UserService_v4_0Client : System.ServiceModel.ClientBase<UserService_v4_0>, UserService_v4_0 {
        
        public UserService_v4_0Client() {
        }
        
        public UserService_v4_0Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UserService_v4_0Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserService_v4_0Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserService_v4_0Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getUserResponse UserService.UserService_v4_0.getUser(UserService.getUser request) {
            return base.Channel.getUser(request);
        }
        
        public User getUser(string sessionId, string guid) {
            UserService.getUser inValue = new UserService.getUser();
            inValue.sessionId = sessionId;
            inValue.guid = guid;
            UserService.getUserResponse retVal = ((UserService.UserService_v4_0)(this)).getUser(inValue);
            return retVal.user;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getUsersResponse UserService.UserService_v4_0.getUsers(UserService.getUsers request) {
            return base.Channel.getUsers(request);
        }
        
        public User[] getUsers(string sessionId, string[] guids) {
            UserService.getUsers inValue = new UserService.getUsers();
            inValue.sessionId = sessionId;
            inValue.guids = guids;
            UserService.getUsersResponse retVal = ((UserService.UserService_v4_0)(this)).getUsers(inValue);
            return retVal.users;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getSessionUserResponse UserService.UserService_v4_0.getSessionUser(UserService.getSessionUser request) {
            return base.Channel.getSessionUser(request);
        }
        
        public User getSessionUser(string sessionId) {
            UserService.getSessionUser inValue = new UserService.getSessionUser();
            inValue.sessionId = sessionId;
            UserService.getSessionUserResponse retVal = ((UserService.UserService_v4_0)(this)).getSessionUser(inValue);
            return retVal.user;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.createCustomerResponse UserService.UserService_v4_0.createCustomer(UserService.createCustomer request) {
            return base.Channel.createCustomer(request);
        }
        
        public UserService.Customer createCustomer(UserService.Customer customer, UserService.User user, byte[] privateKey, string passwordHash, string csr, bool sendEmail, string token) {
            UserService.createCustomer inValue = new UserService.createCustomer();
            inValue.customer = customer;
            inValue.user = user;
            inValue.privateKey = privateKey;
            inValue.passwordHash = passwordHash;
            inValue.csr = csr;
            inValue.sendEmail = sendEmail;
            inValue.token = token;
            UserService.createCustomerResponse retVal = ((UserService.UserService_v4_0)(this)).createCustomer(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.updateUserResponse UserService.UserService_v4_0.updateUser(UserService.updateUser request) {
            return base.Channel.updateUser(request);
        }
        
        public void updateUser(string sessionId, UserService.User user) {
            UserService.updateUser inValue = new UserService.updateUser();
            inValue.sessionId = sessionId;
            inValue.user = user;
            ((UserService.UserService_v4_0)(this)).updateUser(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.findUserResponse UserService.UserService_v4_0.findUser(UserService.findUser request) {
            return base.Channel.findUser(request);
        }
        
        public User[] findUser(string sessionId, UserService.UserFilter userFilter) {
            UserService.findUser inValue = new UserService.findUser();
            inValue.sessionId = sessionId;
            inValue.userFilter = userFilter;
            UserService.findUserResponse retVal = ((UserService.UserService_v4_0)(this)).findUser(inValue);
            return retVal.users;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.addInvitationsResponse UserService.UserService_v4_0.addInvitations(UserService.addInvitations request) {
            return base.Channel.addInvitations(request);
        }
        
        public UserService.FailedUserInvitation[] addInvitations(string sessionId, UserService.UserInvitation[] invitations) {
            UserService.addInvitations inValue = new UserService.addInvitations();
            inValue.sessionId = sessionId;
            inValue.invitations = invitations;
            UserService.addInvitationsResponse retVal = ((UserService.UserService_v4_0)(this)).addInvitations(inValue);
            return retVal.warnings;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.inviteUserToCustomerResponse UserService.UserService_v4_0.inviteUserToCustomer(UserService.inviteUserToCustomer request) {
            return base.Channel.inviteUserToCustomer(request);
        }
        
        public UserService.FailedUserInvitation[] inviteUserToCustomer(string sessionId, UserService.UserInvitation[] invitations, bool addContactRelations) {
            UserService.inviteUserToCustomer inValue = new UserService.inviteUserToCustomer();
            inValue.sessionId = sessionId;
            inValue.invitations = invitations;
            inValue.addContactRelations = addContactRelations;
            UserService.inviteUserToCustomerResponse retVal = ((UserService.UserService_v4_0)(this)).inviteUserToCustomer(inValue);
            return retVal.warnings;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getSecretQuestionResponse UserService.UserService_v4_0.getSecretQuestion(UserService.getSecretQuestion request) {
            return base.Channel.getSecretQuestion(request);
        }
        
        public UserService.SecretQuestionResult getSecretQuestion(string email, bool initiatePasswordRecovery) {
            UserService.getSecretQuestion inValue = new UserService.getSecretQuestion();
            inValue.email = email;
            inValue.initiatePasswordRecovery = initiatePasswordRecovery;
            UserService.getSecretQuestionResponse retVal = ((UserService.UserService_v4_0)(this)).getSecretQuestion(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.confirmTemporaryKeyResponse UserService.UserService_v4_0.confirmTemporaryKey(UserService.confirmTemporaryKey request) {
            return base.Channel.confirmTemporaryKey(request);
        }
        
        public UserService.ConfirmTemporaryKeyResult confirmTemporaryKey(string email, string temporaryKey) {
            UserService.confirmTemporaryKey inValue = new UserService.confirmTemporaryKey();
            inValue.email = email;
            inValue.temporaryKey = temporaryKey;
            UserService.confirmTemporaryKeyResponse retVal = ((UserService.UserService_v4_0)(this)).confirmTemporaryKey(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.removeTemporaryKeyResponse UserService.UserService_v4_0.removeTemporaryKey(UserService.removeTemporaryKey request) {
            return base.Channel.removeTemporaryKey(request);
        }
        
        public void removeTemporaryKey(string email) {
            UserService.removeTemporaryKey inValue = new UserService.removeTemporaryKey();
            inValue.email = email;
            ((UserService.UserService_v4_0)(this)).removeTemporaryKey(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.updatePrivateKeyResponse UserService.UserService_v4_0.updatePrivateKey(UserService.updatePrivateKey request) {
            return base.Channel.updatePrivateKey(request);
        }
        
        public void updatePrivateKey(string sessionId, byte[] privateKey, string passwordHash) {
            UserService.updatePrivateKey inValue = new UserService.updatePrivateKey();
            inValue.sessionId = sessionId;
            inValue.privateKey = privateKey;
            inValue.passwordHash = passwordHash;
            ((UserService.UserService_v4_0)(this)).updatePrivateKey(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.updateRecoveryKeyResponse UserService.UserService_v4_0.updateRecoveryKey(UserService.updateRecoveryKey request) {
            return base.Channel.updateRecoveryKey(request);
        }
        
        public void updateRecoveryKey(string sessionId, byte[] recoveryKey, string secretQuestion, byte[] answerHash) {
            UserService.updateRecoveryKey inValue = new UserService.updateRecoveryKey();
            inValue.sessionId = sessionId;
            inValue.recoveryKey = recoveryKey;
            inValue.secretQuestion = secretQuestion;
            inValue.answerHash = answerHash;
            ((UserService.UserService_v4_0)(this)).updateRecoveryKey(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getPrivateKeyResponse UserService.UserService_v4_0.getPrivateKey(UserService.getPrivateKey request) {
            return base.Channel.getPrivateKey(request);
        }
        
        public byte[] getPrivateKey(string sessionId, int number) {
            UserService.getPrivateKey inValue = new UserService.getPrivateKey();
            inValue.sessionId = sessionId;
            inValue.number = number;
            UserService.getPrivateKeyResponse retVal = ((UserService.UserService_v4_0)(this)).getPrivateKey(inValue);
            return retVal.privateKey;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.createCertificateResponse UserService.UserService_v4_0.createCertificate(UserService.createCertificate request) {
            return base.Channel.createCertificate(request);
        }
        
        public string createCertificate(string sessionId, string csr) {
            UserService.createCertificate inValue = new UserService.createCertificate();
            inValue.sessionId = sessionId;
            inValue.csr = csr;
            UserService.createCertificateResponse retVal = ((UserService.UserService_v4_0)(this)).createCertificate(inValue);
            return retVal.certificate;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.loginResponse UserService.UserService_v4_0.login(UserService.login request) {
            return base.Channel.login(request);
        }
        
        public UserService.LoginResult login(string userGuid, string deviceId, string deviceType) {
            UserService.login inValue = new UserService.login();
            inValue.userGuid = userGuid;
            inValue.deviceId = deviceId;
            inValue.deviceType = deviceType;
            UserService.loginResponse retVal = ((UserService.UserService_v4_0)(this)).login(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.logoutResponse UserService.UserService_v4_0.logout(UserService.logout request) {
            return base.Channel.logout(request);
        }
        
        public void logout(string sessionId) {
            UserService.logout inValue = new UserService.logout();
            inValue.sessionId = sessionId;
            ((UserService.UserService_v4_0)(this)).logout(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.passwordLoginResponse UserService.UserService_v4_0.passwordLogin(UserService.passwordLogin request) {
            return base.Channel.passwordLogin(request);
        }
        
        public UserService.PasswordLoginResult passwordLogin(string email, string passwordHash, string deviceId, string deviceType) {
            UserService.passwordLogin inValue = new UserService.passwordLogin();
            inValue.email = email;
            inValue.passwordHash = passwordHash;
            inValue.deviceId = deviceId;
            inValue.deviceType = deviceType;
            UserService.passwordLoginResponse retVal = ((UserService.UserService_v4_0)(this)).passwordLogin(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getInvitationsResponse UserService.UserService_v4_0.getInvitations(UserService.getInvitations request) {
            return base.Channel.getInvitations(request);
        }
        
        public UserService.Invitation[] getInvitations(string sessionId) {
            UserService.getInvitations inValue = new UserService.getInvitations();
            inValue.sessionId = sessionId;
            UserService.getInvitationsResponse retVal = ((UserService.UserService_v4_0)(this)).getInvitations(inValue);
            return retVal.invitations;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.revokeInvitationResponse UserService.UserService_v4_0.revokeInvitation(UserService.revokeInvitation request) {
            return base.Channel.revokeInvitation(request);
        }
        
        public void revokeInvitation(string sessionId, string code, string message) {
            UserService.revokeInvitation inValue = new UserService.revokeInvitation();
            inValue.sessionId = sessionId;
            inValue.code = code;
            inValue.message = message;
            ((UserService.UserService_v4_0)(this)).revokeInvitation(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.checkAndResolveCustomerResponse UserService.UserService_v4_0.checkAndResolveCustomer(UserService.checkAndResolveCustomer request) {
            return base.Channel.checkAndResolveCustomer(request);
        }
        
        public UserService.ResolvedCustomer checkAndResolveCustomer(string email) {
            UserService.checkAndResolveCustomer inValue = new UserService.checkAndResolveCustomer();
            inValue.email = email;
            UserService.checkAndResolveCustomerResponse retVal = ((UserService.UserService_v4_0)(this)).checkAndResolveCustomer(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.checkAuthorizationCodeResponse UserService.UserService_v4_0.checkAuthorizationCode(UserService.checkAuthorizationCode request) {
            return base.Channel.checkAuthorizationCode(request);
        }
        
        public UserService.CheckedAuthorizationCode checkAuthorizationCode(string token) {
            UserService.checkAuthorizationCode inValue = new UserService.checkAuthorizationCode();
            inValue.token = token;
            UserService.checkAuthorizationCodeResponse retVal = ((UserService.UserService_v4_0)(this)).checkAuthorizationCode(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getPreferencesResponse UserService.UserService_v4_0.getPreferences(UserService.getPreferences request) {
            return base.Channel.getPreferences(request);
        }
        
        public UserService.Preference[] getPreferences(string sessionId) {
            UserService.getPreferences inValue = new UserService.getPreferences();
            inValue.sessionId = sessionId;
            UserService.getPreferencesResponse retVal = ((UserService.UserService_v4_0)(this)).getPreferences(inValue);
            return retVal.preferences;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.setPreferencesResponse UserService.UserService_v4_0.setPreferences(UserService.setPreferences request) {
            return base.Channel.setPreferences(request);
        }
        
        public void setPreferences(string sessionId, UserService.UserPreference[] preferences) {
            UserService.setPreferences inValue = new UserService.setPreferences();
            inValue.sessionId = sessionId;
            inValue.preferences = preferences;
            ((UserService.UserService_v4_0)(this)).setPreferences(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.revertToDefaultPreferencesResponse UserService.UserService_v4_0.revertToDefaultPreferences(UserService.revertToDefaultPreferences request) {
            return base.Channel.revertToDefaultPreferences(request);
        }
        
        public void revertToDefaultPreferences(string sessionId) {
            UserService.revertToDefaultPreferences inValue = new UserService.revertToDefaultPreferences();
            inValue.sessionId = sessionId;
            ((UserService.UserService_v4_0)(this)).revertToDefaultPreferences(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getDevicesResponse UserService.UserService_v4_0.getDevices(UserService.getDevices request) {
            return base.Channel.getDevices(request);
        }
        
        public UserService.DeviceInfo[] getDevices(string sessionId) {
            UserService.getDevices inValue = new UserService.getDevices();
            inValue.sessionId = sessionId;
            UserService.getDevicesResponse retVal = ((UserService.UserService_v4_0)(this)).getDevices(inValue);
            return retVal.devices;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.unlinkDevicesResponse UserService.UserService_v4_0.unlinkDevices(UserService.unlinkDevices request) {
            return base.Channel.unlinkDevices(request);
        }
        
        public void unlinkDevices(string sessionId, string[] deviceIds) {
            UserService.unlinkDevices inValue = new UserService.unlinkDevices();
            inValue.sessionId = sessionId;
            inValue.deviceIds = deviceIds;
            ((UserService.UserService_v4_0)(this)).unlinkDevices(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.updateDeviceResponse UserService.UserService_v4_0.updateDevice(UserService.updateDevice request) {
            return base.Channel.updateDevice(request);
        }
        
        public void updateDevice(string sessionId, UserService.Device device) {
            UserService.updateDevice inValue = new UserService.updateDevice();
            inValue.sessionId = sessionId;
            inValue.device = device;
            ((UserService.UserService_v4_0)(this)).updateDevice(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getSubscriptionPlansResponse UserService.UserService_v4_0.getSubscriptionPlans(UserService.getSubscriptionPlans request) {
            return base.Channel.getSubscriptionPlans(request);
        }
        
        public UserService.SubscriptionPlan[] getSubscriptionPlans(string sessionId) {
            UserService.getSubscriptionPlans inValue = new UserService.getSubscriptionPlans();
            inValue.sessionId = sessionId;
            UserService.getSubscriptionPlansResponse retVal = ((UserService.UserService_v4_0)(this)).getSubscriptionPlans(inValue);
            return retVal.subscriptionPlans;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.getSubscriptionPlanResponse UserService.UserService_v4_0.getSubscriptionPlan(UserService.getSubscriptionPlan request) {
            return base.Channel.getSubscriptionPlan(request);
        }
        
        public UserService.SubscriptionPlan getSubscriptionPlan(string sessionId) {
            UserService.getSubscriptionPlan inValue = new UserService.getSubscriptionPlan();
            inValue.sessionId = sessionId;
            UserService.getSubscriptionPlanResponse retVal = ((UserService.UserService_v4_0)(this)).getSubscriptionPlan(inValue);
            return retVal.subscriptionPlan;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.changeSubscriptionPlanResponse UserService.UserService_v4_0.changeSubscriptionPlan(UserService.changeSubscriptionPlan request) {
            return base.Channel.changeSubscriptionPlan(request);
        }
        
        public UserService.SubscriptionPlan changeSubscriptionPlan(string sessionId, string guid) {
            UserService.changeSubscriptionPlan inValue = new UserService.changeSubscriptionPlan();
            inValue.sessionId = sessionId;
            inValue.guid = guid;
            UserService.changeSubscriptionPlanResponse retVal = ((UserService.UserService_v4_0)(this)).changeSubscriptionPlan(inValue);
            return retVal.subscriptionPlan;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.sendMailResponse UserService.UserService_v4_0.sendMail(UserService.sendMail request) {
            return base.Channel.sendMail(request);
        }
        
        public void sendMail(string sessionId, UserService.MailTemplate template, string[] recipients, UserService.MailParameter[] parameters) {
            UserService.sendMail inValue = new UserService.sendMail();
            inValue.sessionId = sessionId;
            inValue.template = template;
            inValue.recipients = recipients;
            inValue.parameters = parameters;
            ((UserService.UserService_v4_0)(this)).sendMail(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.verifyEmailResponse UserService.UserService_v4_0.verifyEmail(UserService.verifyEmail request) {
            return base.Channel.verifyEmail(request);
        }
        
        public void verifyEmail(string guid, string token, UserService.VerifyEmailTokenType type) {
            UserService.verifyEmail inValue = new UserService.verifyEmail();
            inValue.guid = guid;
            inValue.token = token;
            inValue.type = type;
            ((UserService.UserService_v4_0)(this)).verifyEmail(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.deleteUserResponse UserService.UserService_v4_0.deleteUser(UserService.deleteUser request) {
            return base.Channel.deleteUser(request);
        }
        
        public void deleteUser(string sessionId, string userGuid) {
            UserService.deleteUser inValue = new UserService.deleteUser();
            inValue.sessionId = sessionId;
            inValue.userGuid = userGuid;
            ((UserService.UserService_v4_0)(this)).deleteUser(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UserService.requestDeleteUserResponse UserService.UserService_v4_0.requestDeleteUser(UserService.requestDeleteUser request) {
            return base.Channel.requestDeleteUser(request);
        }
        
        public void requestDeleteUser(string sessionId, string userGuid) {
            UserService.requestDeleteUser inValue = new UserService.requestDeleteUser();
            inValue.sessionId = sessionId;
            inValue.userGuid = userGuid;
            ((UserService.UserService_v4_0)(this)).requestDeleteUser(inValue);
        }
    }    
   
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/bravaza/xsd/User/v4")]
    public class MailParameter : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string nameField;
        
        private string valueField;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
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


    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendMail", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class sendMail {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sessionId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MailTemplate template;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("recipients", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] recipients;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("parameters", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MailParameter[] parameters;
        
        public sendMail() {
        }
        
        public sendMail(string sessionId, MailTemplate template, string[] recipients, MailParameter[] parameters) {
            this.sessionId = sessionId;
            this.template = template;
            this.recipients = recipients;
            this.parameters = parameters;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendMailResponse", WrapperNamespace="http://www.vendor.example/bravaza/wsdl/UserService/v4.0", IsWrapped=true)]
    public class sendMailResponse {
        
        public sendMailResponse() {
        }
    }
}
