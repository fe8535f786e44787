/*
 * This is a flags enum, so Both equals Left | Right (value 3) and sides combine bitwise.
 */
using System;

namespace Gandalf.Classes;

[Flags]
public enum RieErrorSide
{
    None = 0,
    Left = 1,
    Right = 2,
    Both = Left | Right
}
