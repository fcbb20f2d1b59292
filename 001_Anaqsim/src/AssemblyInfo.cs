using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

// Impostazioni di versione dell'assembly sono costituite dai quattro valori seguenti:
//
//      Versione principale
//      Versione secondaria 
//      Numero build
//      Revisione
[assembly: AssemblyVersion("2024.2.1.0")]
[assembly: AssemblyFileVersion("2024.2.1.0")]
[assembly: InternalsVisibleTo("Tests")]
