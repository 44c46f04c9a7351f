// 018 (the spec and catalog editor, assembly SpecsAndCatalogsEditor) starts the host services with this part's HostApp,
// the one copy built of the class both parts hold.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SpecsAndCatalogsEditor")]
