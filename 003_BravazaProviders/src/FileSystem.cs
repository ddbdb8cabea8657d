namespace Bravaza.Providers.FileSystem
{
    // Imported by the wizard's view models; no type of its own is used.
}
