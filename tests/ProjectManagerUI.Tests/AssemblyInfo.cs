// The host stand-in keeps one application state (active document, working database): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
