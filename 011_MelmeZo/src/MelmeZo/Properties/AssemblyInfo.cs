using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MelmeZo.Tests")]
