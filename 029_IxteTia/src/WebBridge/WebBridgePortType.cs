namespace IxteTia.WebBridge {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IxteTia.WebBridge.WebBridgePortType")]
    public interface WebBridgePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="callRennetor", ReplyAction="*")]
        object callRennetor(object callRennetor1);
    }
}
