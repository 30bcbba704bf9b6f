using System;
using System.Windows;
using Rennetor.NData;

namespace IxteTia
{
    /// <summary>
    /// The code editor (CsCodeEditor.CodeEditorModel, loaded from CsCodeEditor.dll when present):
    /// creates the code areas and applies the server's method editor changes and commands.
    /// </summary>
    public interface ICodeEditorModel : IDisposable
    {
        FrameworkElement Create(NCodeArea codeArea);

        FrameworkElement Create(NMethodCodeArea codeArea);

        void ApplyChanges(NMethodEditor methodEditor);

        void ApplyCommand(string viewTag, string pathTag, string value);
    }

    /// <summary>
    /// A code area of the code editor, as the desktop and the X-files drive it.
    /// </summary>
    public interface ICodeArea
    {
        void SetContent(string content);

        void SetErrors(System.Collections.Generic.List<string[]> errors);

        void SetBlocked(bool blocked);

        Rennetor.Command.BridgeCommand GetTestCommand(MainWindow mainWindow);

        void TestSetContent(string text);

        void TestInsertText(string text, int index);

        void TestDeleteText(int index, int length);

        void TestSetSelection(int index, int length);

        void TestSetBreakpoints(int[] rows);

        string TestGetContent();

        int[] TestGetSelection();

        int[] TestGetBreakpoints();

        int[][] TestGetErrors();
    }
}
