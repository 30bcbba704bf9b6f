/*
 * Defines the named-pipe WCF contract through which the client drives the CAD program: it opens,
 * saves and closes models, sets equations, exports geometry and queries parameters, units and
 * feature types. Error and warning text travels through separate getLastError, getLastErrorDetails
 * and getLastWarnings calls rather than through the return values.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Rennetor.Bidirectional.Base
{
    /// <summary>
    /// The namespace sets the XML namespace of the messages, so client and service must declare the
    /// same one.
    /// </summary>
    [ServiceContract(Namespace = "http://com.rennetor.bidirectional")]
    public interface IBidirectionalService
    {
       [OperationContract]
        int setEquations(int nEquations, string[] names, string[] values);
        [OperationContract]
        List<string> exportModel2(string assocFileName);
        [OperationContract]
        List<string> exportModel3(string cadIdsFile, int needAllBodies);
        [OperationContract]
        string getGeomUnit(int type);
        [OperationContract]
        string getLastError();
        [OperationContract]
        string getLastErrorDetails();
        [OperationContract]
        string getLastWarnings();
        /// <summary>
        /// Because warning is passed by ref, WCF sends its updated value back to the caller along
        /// with the list.
        /// </summary>
        [OperationContract]
        List<string> getParameterInfo(string[] inNames, ref string warning);
        [OperationContract]
        void setAssocFlags(int assocFlags);
        [OperationContract]
        string queryFeatureType(string featStr);
        [OperationContract]
        int openModel(string model);
        [OperationContract]
        int saveModel(string filename);
        [OperationContract]
        int close();
        /// <summary>
        /// This is not marked one-way, so the caller still waits for a reply.
        /// </summary>
        [OperationContract]
        void quit();
    }
}
