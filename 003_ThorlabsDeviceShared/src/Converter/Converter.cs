/*
 * Declares an empty internal Converter class, which has no members.
 */
using System;

namespace Thorlabs.Device.Shared.Converter
{
    class Converter
    {
    }
}
