/*
 * Binds one Inventor ribbon button to a CommandsHandler: the constructor subscribes to the
 * button's OnExecute event, and each click forwards the stored action tag to
 * CommandsHandler.ExecuteCommandAction.
 */
using System.Linq;

using Rennetor.FendaTix.AddIn;


namespace Rennetor.InventorOneWindowAddIn
{
    internal class CommandExecuter
    {
        private readonly CommandsHandler m_commandsHandler;
        /// <summary>
        /// Settable after construction, so the tag sent on the next click can change without
        /// subscribing again.
        /// </summary>
        public string ActionCommandTag { get; set; }
        public string InternalName { get; private set; }

        public CommandExecuter(CommandsHandler commandsHandler, Inventor.ButtonDefinition buttonDefinition, string actionCommandTag)
        {
            m_commandsHandler = commandsHandler;
            ActionCommandTag = actionCommandTag;
            InternalName = buttonDefinition.InternalName;
            buttonDefinition.OnExecute += ExecuteCommand;
        }

        //Executes the command when executed from the ribbon.
        private void ExecuteCommand(Inventor.NameValueMap Context)
        {
            m_commandsHandler.ExecuteCommandAction(ActionCommandTag);
        }
        
    }
}
