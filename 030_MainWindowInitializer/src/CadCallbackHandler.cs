/*
 * Forwards callbacks from the CAD core to a HostDesktopCommunicator. Each override drops the
 * desktop identifier it receives and passes the other arguments on, so one handler serves
 * whichever desktop raised the call. The communicator is supplied once at construction and used by
 * every override.
 */
using MineLia;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using System;

namespace MainWindowInitializer
{
   public class CadCallbackHandler : CadCallback
   {
      private HostDesktopCommunicator m_desktopCommunicator;

      public static Action<string> HighlightSelectedCallback { get; set; }

      public CadCallbackHandler(HostDesktopCommunicator desktopCommunicator)
      {
         this.m_desktopCommunicator = desktopCommunicator;
      }

      /// <summary>
      /// Stores the handler in the inherited AdditionalRenderHandler property, replacing any
      /// handler set before.
      /// </summary>
      public void AttachAdditionalRenderHandler(Action<object> handler)
      {
         this.AdditionalRenderHandler = handler;
      }

      public override void ChangeMouseListener(string desktop, string mouseListenerType)
      {
         this.m_desktopCommunicator.ChangeMouseListener(mouseListenerType);
      }

      /// <summary>
      /// desktopTag is ignored; clearAll defaults to false and is passed through unchanged with the
      /// other values.
      /// </summary>
      public override void HighlightSelected(string desktopTag, int type, int[] partIds, bool flag, int changedDomain, bool clearAll=false)
      {
         this.m_desktopCommunicator.HighlightSelected(type, partIds, flag, changedDomain, clearAll);
      }

      public override void Repaint(string desktop)
      {
         this.m_desktopCommunicator.RenderContext();
      }

      public override void ChangeSelectionFilter(string desktop, int selectionDimension)
      {
         this.m_desktopCommunicator.ChangeSelectionFilter(selectionDimension);
      }

      public override void SetRenderMode(string desktop, int renderMode)
      {
         this.m_desktopCommunicator.SetRenderMode(renderMode);
      }

      public override void SetSymbolsRenderMode(string desktop, bool renderSymbols)
      {
         this.m_desktopCommunicator.SetSymbolsRenderMode(renderSymbols);
      }
   }
}
