namespace cscontext3d
{
    /// <summary>
    /// Listener of the messages a renderer event client port receives.
    /// </summary>
    public delegate void RendererMessageHandler(ManagedRendererMessage rendererMessage);
}
