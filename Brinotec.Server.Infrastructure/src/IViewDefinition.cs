/*
 * Declares read-only access to a view's name and System.Version.
 */
using System;

namespace Brinotec.Infrastructure
{
    public interface IViewDefinition
    {
        string Name { get; }
        Version Version { get; }
    }
}
