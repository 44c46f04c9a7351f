[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PnIDDataManager.Tests")]
