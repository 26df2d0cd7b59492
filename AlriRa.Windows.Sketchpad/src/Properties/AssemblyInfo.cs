using System.Windows;

// The Sketchpad and SketchpadGadgetItem styles live in Themes/Generic.xaml of this assembly; there
// are no per-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
