/*
 * Selects between map and satellite display; Map is the default zero value.
 */
namespace Gandalf.Classes;

public enum MapState
{
    Map,
    Satellite
}
