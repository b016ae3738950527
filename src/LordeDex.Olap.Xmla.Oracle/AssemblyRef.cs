/// <summary>
/// Holds compile-time string constants giving an assembly name, a product name and a base
/// description.
/// </summary>
internal class AssemblyRef
{
    internal const string AssemblyName = "LordeDex.Olap.Xmla.Oracle.v19.1";
    internal const string AssemblyProduct = "Infragistics Ultimate";
    internal const string AssemblyDescriptionBase = "Olap Xmla Oracle for WPF";
}
