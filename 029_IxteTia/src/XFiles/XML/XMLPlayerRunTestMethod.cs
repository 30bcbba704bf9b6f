/*
 * Runs a named test method of the context's TestClass through the main window's command manager,
 * and adds the argument attribute only when it is present; the lambda reads the attributes when
 * Player.Execute invokes it.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {

	public class XMLPlayerRunTestMethod : XMLPlayerStatement {
		public override void run(XElement element,XMLPlayerContext context) {
			if (element.Attribute(XMLPlayerStatement.GetXMLXName("argument")) == null) {
				x.Player.Execute(() => {
					x.MainWindow.CommandManager.RunAndWait(new IxteTia.Bridge.RunTestMethodCommand(context.TestClass, element.Attribute(XMLPlayerStatement.GetXMLXName("name")).Value)); 
				});
			} else {
				x.Player.Execute(() => {
					x.MainWindow.CommandManager.RunAndWait(new IxteTia.Bridge.RunTestMethodCommand(context.TestClass, element.Attribute(XMLPlayerStatement.GetXMLXName("name")).Value, element.Attribute(XMLPlayerStatement.GetXMLXName("argument")).Value)); 
				});
			}
		}
	}
}
