/*
 * Four filter choices for model content, numbered 0 to 3.
 */
namespace Rennetor.FendaTix.AddIn.UserControls
{
    public enum ModelFilterContent
    {
        AllModelsContent = 0,
        LiveLinkForSolidWorksOneWindow = 1,
        LiveLinkForInventorOneWindow = 2,
        IndividualLibrary = 3
    }
}
