// frmLoadViewDetails is built in 029's assembly (see the project file) and uses this part's internal resources and help.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PnP3dWorkspace")]
