// The editor's tests call its internal helpers (Helper, the dialogs' assignments) the way its windows do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SpecsAndCatalogsEditor.Tests")]
