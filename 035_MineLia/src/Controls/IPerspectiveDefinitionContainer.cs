/*
 * Exposes a map from each perspective type to its perspective definition.
 */
using System.Collections.Generic;

namespace MineLia.Controls {
    public interface IPerspectiveDefinitionContainer {
        Dictionary<PerspectiveUtil.PerspectiveType, PerspectiveDefinition> PerspectiveDefinition { get; }
    }
}
