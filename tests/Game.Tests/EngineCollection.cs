using Xunit;

// Tests that run the engine stand-in's frame loop or touch its static state run one at a time.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
