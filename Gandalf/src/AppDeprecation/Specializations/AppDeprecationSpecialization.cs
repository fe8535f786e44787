/*
 * Internal selector for the deprecation variant; None is zero, which is also the default value.
 */
namespace Gandalf.AppDeprecation.Specializations;

internal enum AppDeprecationSpecialization
{
    None = 0,
    ElvoTor = 1
}
