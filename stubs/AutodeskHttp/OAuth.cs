// Stands in for the maker's HTTP client framework (Autodesk.Http, Autodesk.Http.OAuth): which sign-in version the registered clients use.
namespace Autodesk.Http.OAuth
{
    public enum OAuth2Version
    {
        V1,
        V2,
        V2Only,
    }
}

namespace Autodesk.Http
{
    // Settings shared by the registered clients (services.Configure<DependencyOptions>(...)).
    public class DependencyOptions
    {
        // Two-legged sign-in is not stood in for (see PipelineOptions), so this only records the choice.
        public OAuth.OAuth2Version OAuth2Version { get; set; } = OAuth.OAuth2Version.V2;
    }
}
