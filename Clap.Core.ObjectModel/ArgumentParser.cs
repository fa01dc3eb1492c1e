/*
 * Callback signature whose only input is a single ArgumentParserEventArgs instance.
 */
namespace Clap.Core.ObjectModel
{
    public delegate void ArgumentParser(ArgumentParserEventArgs args);
}
