/*
 * Exception type adding no members to those inherited from Exception.
 */
using System;

namespace NorviTo.Wrappers
{
    public class CorrectionFileException : Exception
    {
    }
}
