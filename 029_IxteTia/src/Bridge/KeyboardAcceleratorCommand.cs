namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for handling keyboard accelerators.
	/// </summary>
	public class KeyboardAcceleratorCommand : MainWindowCommand {
		private bool isBlocking;

		/// <summary>
		/// Create a KeyboardAcceleratorCommand instance.
		/// </summary>
		/// <param name="mainWindow">the MainWindow from which the command was sent</param>
		/// <param name="isBlocking">true if the command blocks other commands until it has finished executing in
		///				Java, false if it can be executed asynchronously.</param>
		public KeyboardAcceleratorCommand(MainWindow mainWindow, bool isBlocking) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.KEYBOARDACCELERATOR) {
			this.isBlocking = isBlocking;
		}

		/// <summary>
		/// Override default behavior; the keyboard accelerator command is non-blocking by
		/// default, but it is also allowed to be called from a performCallback command
		/// in which case it becomes blocking.
		/// </summary>
		/// <returns>true if the command should be executed synchronously, false if it can be run asynchronously</returns>
		public override bool IsBlocking() {
			return isBlocking;
		}
	}
}
