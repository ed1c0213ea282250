using System;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid
{
  /// <summary>
  /// Provides <see cref="ExpandStateHolder"/>s.
  /// </summary>
  public class ExpandStateProvider
  {
    /// <summary>
    /// Holds one holder per type; a type can be registered only once.
    /// </summary>
    private readonly Dictionary<Type, ExpandStateHolder> m_ExpanbleState = new Dictionary<Type, ExpandStateHolder>();

    /// <summary>
    /// Creates a new <see cref="ExpandStateHolder"/> for the specified type.
    /// </summary>
    /// <param name="type">The type the <see cref="ExpandStateHolder"/> should be created for.</param>
    /// <returns>The created <see cref="ExpandStateHolder"/>.</returns>
    public ExpandStateHolder CreateExpandStateHolder(Type type)
    {
      // The holder starts with an empty name and is created expanded.
      ExpandStateHolder holder = new ExpandStateHolder(string.Empty, type, true);
      // Dictionary.Add throws if the type already has a holder, so call this only for types not
      // yet registered.
      m_ExpanbleState.Add(type, holder);
      return holder;
    }

    /// <summary>
    /// Returns the <see cref="ExpandStateHolder"/> for the specified type.
    /// </summary>
    /// <param name="type">The type the <see cref="ExpandStateHolder"/> should be returned for.</param>
    /// <returns>The <see cref="ExpandStateHolder"/> for the specified type.</returns>
    public ExpandStateHolder GetExpandStateFromType(Type type)
    {
      // Returns null for a non-null type that was never registered with CreateExpandStateHolder.
      ExpandStateHolder holder = null;
      if (type != null)
      {
        m_ExpanbleState.TryGetValue(type, out holder);
      }
      else
      {
        // A null type gets a fresh, unregistered expanded holder on every call, so its state is
        // never kept.
        return new ExpandStateHolder(string.Empty, type, true);
      }

      return holder;
    }
  }
}
