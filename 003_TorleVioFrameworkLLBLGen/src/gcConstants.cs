/*
 * Holds shared string key constants. The ContrivanceManager constant's value carries an Entity
 * prefix that its name lacks.
 */
namespace TorleVio.Framework.LLBLGen
{
    public class gcConstants
    {
        // objecty claculation manager
        public const string EntityCalculationManager = "EntityCalculationManager";

        public const string ContrivanceManager = "EntityContrivanceManager";
        public const string EntitySessionInjector = "EntitySessionInjector";
        public const string EntityLegislation = "EntityLegislation";
    }
}
