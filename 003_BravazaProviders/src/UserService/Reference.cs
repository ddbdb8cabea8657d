namespace Bravaza.Providers.UserService
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum ContactInfoKind
    {
        TELEPHONE,
        WEBPAGE,
        FACEBOOK,
        TWITTER,
        LINKEDIN,
        OTHER,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum ContactInfoType
    {
        HOME,
        WORK,
        MOBILE,
        OTHER,
        CUSTOM,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum EmailType
    {
        HOME,
        WORK,
        OTHER,
        CUSTOM,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum Filter
    {
        CONTAINS,
        BEGINS,
        ENDS,
        EXACT,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum MailTemplate
    {
        ADD_TO_SHARE,
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum PreferenceType
    {
        Mail,
        MyNotification,
        OthersNotification,
        Storage,
        General,
        Unknown,
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4", ConfigurationName = "UserService.UserService_v4_0")]
    public interface UserService_v4_0
    {
        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getUserResponse getUser(getUser request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getUsersResponse getUsers(getUsers request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getSessionUserResponse getSessionUser(getSessionUser request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        createCustomerResponse createCustomer(createCustomer request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        updateUserResponse updateUser(updateUser request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        findUserResponse findUser(findUser request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        addInvitationsResponse addInvitations(addInvitations request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        inviteUserToCustomerResponse inviteUserToCustomer(inviteUserToCustomer request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getSecretQuestionResponse getSecretQuestion(getSecretQuestion request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        confirmTemporaryKeyResponse confirmTemporaryKey(confirmTemporaryKey request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        removeTemporaryKeyResponse removeTemporaryKey(removeTemporaryKey request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        updatePrivateKeyResponse updatePrivateKey(updatePrivateKey request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        updateRecoveryKeyResponse updateRecoveryKey(updateRecoveryKey request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getPrivateKeyResponse getPrivateKey(getPrivateKey request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        createCertificateResponse createCertificate(createCertificate request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        loginResponse login(login request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        logoutResponse logout(logout request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        passwordLoginResponse passwordLogin(passwordLogin request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getInvitationsResponse getInvitations(getInvitations request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        revokeInvitationResponse revokeInvitation(revokeInvitation request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        checkAndResolveCustomerResponse checkAndResolveCustomer(checkAndResolveCustomer request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        checkAuthorizationCodeResponse checkAuthorizationCode(checkAuthorizationCode request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getPreferencesResponse getPreferences(getPreferences request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        setPreferencesResponse setPreferences(setPreferences request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        revertToDefaultPreferencesResponse revertToDefaultPreferences(revertToDefaultPreferences request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getDevicesResponse getDevices(getDevices request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        unlinkDevicesResponse unlinkDevices(unlinkDevices request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        updateDeviceResponse updateDevice(updateDevice request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getSubscriptionPlansResponse getSubscriptionPlans(getSubscriptionPlans request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        getSubscriptionPlanResponse getSubscriptionPlan(getSubscriptionPlan request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        changeSubscriptionPlanResponse changeSubscriptionPlan(changeSubscriptionPlan request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        sendMailResponse sendMail(sendMail request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        verifyEmailResponse verifyEmail(verifyEmail request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        deleteUserResponse deleteUser(deleteUser request);

        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.FaultContract(typeof(ServiceFault), Action = "", Name = "serviceFault", Namespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [System.ServiceModel.ServiceKnownType(typeof(AbstractContactInfo))]
        requestDeleteUserResponse requestDeleteUser(requestDeleteUser request);
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34230")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.vendor.example/bravaza/xsd/User/v4")]
    public enum VerifyEmailTokenType
    {
        FACEBOOK,
        TWITTER,
        LINKEDIN,
    }
}
