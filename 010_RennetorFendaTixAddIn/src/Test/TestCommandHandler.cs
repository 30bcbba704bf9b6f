namespace Rennetor.FendaTix.AddIn.Test
{
    /// <summary>
    /// Runs the test commands the desktop sends to the CAD host on the host's test runner. The
    /// command is the runner's method name and the parameters are its arguments in order; with no
    /// runner registered, or for any other name, nothing happens.
    /// </summary>
    public static class TestCommandHandler
    {
        public static ICADTestRunner CADTestRunner { get; set; }

        public static void ExecuteTestCommand(string command, string[] parameters)
        {
            ICADTestRunner runner = CADTestRunner;
            if (runner == null)
            {
                return;
            }

            switch (command)
            {
                case "CloseCadFile":
                    runner.CloseCadFile(parameters[0]);
                    break;
                case "NewRennetorModel":
                    runner.NewRennetorModel();
                    break;
                case "OpenCadFile":
                    runner.OpenCadFile(parameters[0]);
                    break;
                case "OpenRennetorModel":
                    runner.OpenRennetorModel();
                    break;
                case "OpenMph":
                    runner.OpenMph(parameters[0]);
                    break;
                case "OpenMphSilent":
                    runner.OpenMphSilent(parameters[0], parameters[1]);
                    break;
                case "SaveCadFile":
                    runner.SaveCadFile(parameters[0]);
                    break;
                case "SaveMph":
                    runner.SaveMph(parameters[0]);
                    break;
                case "SelectToolbarButton":
                    runner.SelectToolbarButton(parameters[0]);
                    break;
                case "SaveMenuClick":
                    runner.SaveMenuClick(parameters[0]);
                    break;
                case "ExtractEmbeddedFile":
                    runner.ExtractEmbeddedFile(parameters[0], parameters[1], parameters[2], parameters[3]);
                    break;
            }
        }
    }
}
