using System;

namespace SolbeLor
{
  /// <summary>
  /// Numeric values travel in serialized form; gaps such as 250 leave room for new editions without
  /// renumbering.
  /// </summary>
  [Serializable]
  public
  enum Edition
  {
    None = 0,

    Release = 100,

    /// <summary>
    /// Evaluation edition that has no expiration date.
    /// </summary>
    Evaluation = 200,

    /// <summary>
    /// Evaluation edition that has an expiration date.
    /// </summary>
    EvaluationTimed = 250,

    Beta = 300,

    WIP = 400
  }
}
