using System;

namespace Torritix.Obviria.Configuration.ConfigHandlerAttributes
{
    /// <summary>
    /// Marks a member whose key argument names the value under its storage's key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class SelectAllAttribute : Attribute
    {
    }
}
