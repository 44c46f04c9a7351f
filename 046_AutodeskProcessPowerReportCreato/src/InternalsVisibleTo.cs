// 024 (CatalogBuilderUI) calls this assembly's TimeBomb (IsEnabled, GetExpired), the one class that holds them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CatalogBuilderUI")]
// 018 (the spec and catalog editor, assembly SpecsAndCatalogsEditor) calls the same TimeBomb.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SpecsAndCatalogsEditor")]
