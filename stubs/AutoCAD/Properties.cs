// Stand-in assembly for the CAD host's managed API; the host runner drives its command line and documents.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("HostRunner")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PnPCommonDbx")]
