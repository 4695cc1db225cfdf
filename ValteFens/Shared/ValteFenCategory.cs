/*
 * Defines string constants for category and period names, each equal to its own identifier, plus
 * arrays that list the main categories and all periods. The calculator and the inputs compare item
 * categories and subcategories against these constants.
 */
namespace ValteFens.Shared;
/// <summary>
/// Simple flags for each Category: Body, Pep, Paint, Powertrain, Entity, Options, Trim
/// </summary>
public static class ValteFenCategories
{
    public const string Body = nameof(Body);
    public const string Pep = nameof(Pep);
    public const string Paint = nameof(Paint);
    public const string Powertrain = nameof(Powertrain);
    public const string BodyPep = nameof(BodyPep);
    public const string Entity = nameof(Entity);
    public const string Options = nameof(Options);
    public const string Trim = nameof(Trim);

    /// <summary>
    /// Paint, Options, Trim and BodyPep are not in this list.
    /// </summary>
    public readonly static string[] MainCategories = [ Body, Pep, Powertrain, Entity ];
}

public static class ValteFenPeriods
{
    public const string Previous = nameof(Previous);
    public const string Current = nameof(Current);
    public const string Combined = nameof(Combined);
    public readonly static string[] AllPeriods = [ Previous, Current, Combined ];
}
