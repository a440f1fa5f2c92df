/*
 * Gives shared code access to a platform-provided application identifier.
 */
using System;

namespace IxdeNor.Dependencies
{
    public interface IApp
    {
        string ApplicationId { get; }
    }
}
