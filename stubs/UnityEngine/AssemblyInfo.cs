// Stand-in for the Unity engine: the host program (player) and the tests see the engine's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Veldarex.Tests")]
