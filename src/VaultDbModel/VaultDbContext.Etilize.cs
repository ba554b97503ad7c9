/*
 * Loads a tab-separated file of manufacturer names and ids into a staging table. It then finds
 * names whose default cross-reference is missing or points at another id. The DbSet exposes the
 * cross-reference table itself, which the update query joins on MfgName and the Default flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace VaultDbModel
{
    /// <summary>
    /// Etilize manufacturer names: the feed's two-column bulk file, staged and compared with the
    /// default cross-reference rows.
    /// </summary>
    public partial class VaultDbContext
    {
        public virtual DbSet<EtilizeMfgNameXref> EtilizeMfgNameXrefs { get; set; }

        public List<int?> spBulkInsertEtilizeMfgNameXref(string path)
        {
            return new List<int?> { BulkLoad("EtilizeMfgNameXrefStaging", path, '\t', false) };
        }

        /// <summary>
        /// Staged names that have no default cross-reference yet, or whose default points at
        /// another Etilize id.
        /// </summary>
        public List<spGetEtilizeMfgNameXrefUpdates_Result> spGetEtilizeMfgNameXrefUpdates()
        {
            // Staged rows collapse to one per name, keeping the highest id with NULL taken as 0:
            // ids 12 and NULL give 12, and only NULL gives 0. Rows without a name are dropped.
            // Only the default cross-reference is compared, so non-default rows for a name have no
            // effect.
            return Query<spGetEtilizeMfgNameXrefUpdates_Result>(
                "SELECT s.MfgName, s.EtilizeMfgId FROM (SELECT MfgName, MAX(COALESCE(EtilizeMfgId, 0)) AS EtilizeMfgId FROM EtilizeMfgNameXrefStaging" +
                " WHERE MfgName IS NOT NULL GROUP BY MfgName) s LEFT JOIN EtilizeMfgNameXrefs x ON x.MfgName = s.MfgName AND x.[Default] = 1" +
                " WHERE x.EtilizeMfgNameXrefId IS NULL OR x.EtilizeMfgId <> s.EtilizeMfgId ORDER BY s.MfgName");
        }
    }

    public class EtilizeMfgNameXref
    {
        public int EtilizeMfgNameXrefId { get; set; }
        public string MfgName { get; set; }
        public int EtilizeMfgId { get; set; }
        public bool Default { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class spGetEtilizeMfgNameXrefUpdates_Result
    {
        public string MfgName { get; set; }
        public int EtilizeMfgId { get; set; }
    }
}
