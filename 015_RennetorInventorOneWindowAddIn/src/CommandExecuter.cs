using System.Linq;

using Rennetor.FendaTix.AddIn;


namespace Rennetor.InventorOneWindowAddIn
{
    internal class CommandExecuter
    {
        private readonly CommandsHandler m_commandsHandler;
        public string ActionCommandTag { get; set; }
        public string InternalName { get; private set; }

        //Executes the command when executed from the ribbon.
        private void ExecuteCommand(Inventor.NameValueMap Context)
        {
            m_commandsHandler.ExecuteCommandAction(ActionCommandTag);
        }
        
    }
}
