/*
 * Declares an empty StorageBase subclass that adds no members.
 */
using Telreto;
using Telreto.FxR;
using Telreto.FxR.Api;

namespace Telreto.FxR
{
    public class RankingPeriodStorage : StorageBase
    {
    }
}
