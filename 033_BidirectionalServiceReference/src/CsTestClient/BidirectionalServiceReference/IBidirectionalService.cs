namespace CsTestClient.BidirectionalServiceReference
{
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://com.rennetor.bidirectional", ConfigurationName = "BidirectionalServiceReference.IBidirectionalService")]
    public interface IBidirectionalService
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/setEquations", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/setEquationsResponse")]
        int setEquations(int nEquations, string[] names, string[] values);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/exportModel2", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/exportModel2Response")]
        string[] exportModel2(string assocFileName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/exportModel3", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/exportModel3Response")]
        string[] exportModel3(string cadIdsFile, int needAllBodies);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/getGeomUnit", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/getGeomUnitResponse")]
        string getGeomUnit(int type);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/queryFeatureType", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/queryFeatureTypeResponse")]
        string queryFeatureType(string featStr);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/getLastError", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/getLastErrorResponse")]
        string getLastError();

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/getLastErrorDetails", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/getLastErrorDetailsResponse")]
        string getLastErrorDetails();

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/getLastWarnings", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/getLastWarningsResponse")]
        string getLastWarnings();

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/openModel", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/openModelResponse")]
        int openModel(string model);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/saveModel", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/saveModelResponse")]
        int saveModel(string filename);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/close", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/closeResponse")]
        int close();

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/quit", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/quitResponse")]
        void quit();

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/getParameterInfo", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/getParameterInfoResponse")]
        string[] getParameterInfo(string[] inNames, ref string warning);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/setAssocFlags", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/setAssocFlagsResponse")]
        void setAssocFlags(int assocFlags);

        [System.ServiceModel.OperationContractAttribute(Action = "http://com.rennetor.bidirectional/IBidirectionalService/setObjectTypeFilter", ReplyAction = "http://com.rennetor.bidirectional/IBidirectionalService/setObjectTypeFilterResponse")]
        void setObjectTypeFilter(int objectTypeFilterFlag);
    }
}
