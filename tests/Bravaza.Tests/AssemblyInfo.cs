using Xunit;

// The tests share process-wide state (the environment that points %APPDATA% at a temp folder,
// the configuration, the providers' clients, LocalDB's instance), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
