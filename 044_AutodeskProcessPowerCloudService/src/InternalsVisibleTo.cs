using System.Runtime.CompilerServices;

// The part's tests reach the service's internals (the conflict reconciliation, the document server wrapper).
[assembly: InternalsVisibleTo("CloudService.Tests")]
