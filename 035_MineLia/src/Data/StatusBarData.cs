/*
 * Carries the settings and display strings for the status bar as plain settable properties.
 */
namespace MineLia.Data {
    public class StatusBarData {

        public bool ShowConnection { get; set; }

        public bool ShowMemory { get; set; }

        public bool ShowProgress { get; set; }

        public bool ShowProgressViewButton { get; set; }

        public string[] ServerMemory { get; set; }

        public string ServerMemoryTooltip { get; set; }

        public bool UpdateClientMemory { get; set; }

        public string ClientString { get; set; }

        public string ServerString { get; set; }

    }
}
