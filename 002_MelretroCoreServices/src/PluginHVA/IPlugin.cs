namespace PluginHVA
{
    /// <summary>
    /// The host's view of a product add-in: it is handed the host's callbacks, then serves the REST services
    /// of the product instances it is started for, each at its own address.
    /// </summary>
    public interface IPlugin
    {
        void Initialize(PipelineSegments.HostObject host);

        void StartREST(string productId, string url);

        void StopREST(string productId);
    }
}
