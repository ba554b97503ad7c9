/*
 * Checks the Etilize manufacturer cross-reference feed, which merges a quoted CSV of names and ids
 * into EtilizeMfgNameXrefs.
 */
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class EtilizeFeedTests
    {
        /// <summary>
        /// Acme's id moves from 100 to 101, the quoted comma keeps Brand, Inc as one name, and
        /// Zeta, unchanged at 300, must keep its 2020 ModifyDate, so a matching row is left as it
        /// is.
        /// </summary>
        [Fact]
        public void Xref_feed_inserts_new_names_and_updates_a_changed_id()
        {
            using (var db = new TestDb())
            {
                // Default is quoted because it is an SQL keyword.
                db.Exec("INSERT INTO EtilizeMfgNameXrefs (MfgName, EtilizeMfgId, \"Default\", CreateDate, ModifyDate) VALUES ('Acme', 100, 1, '2020-01-01', '2020-01-01')");
                db.Exec("INSERT INTO EtilizeMfgNameXrefs (MfgName, EtilizeMfgId, \"Default\", CreateDate, ModifyDate) VALUES ('Zeta', 300, 1, '2020-01-01', '2020-01-01')");
                CategoryFeedTests.AddLocalFeed(db, 1, "EtilizeMfgNameXrefFeed", 16, "ETMFG.CSV",
                    "\"Mfg name\",\"Et_mfg_ID\"\n\"Acme\",\"101\"\n\"Brand, Inc\",\"200\"\n\"Zeta\",\"300\"\n");

                var worker = db.Run("EtilizeMfgNameXrefFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal("Acme:101,Brand, Inc:200,Zeta:300", db.Scalar("SELECT group_concat(MfgName || ':' || EtilizeMfgId) FROM (SELECT * FROM EtilizeMfgNameXrefs ORDER BY MfgName)"));
                Assert.Equal("2020-01-01", db.Scalar("SELECT ModifyDate FROM EtilizeMfgNameXrefs WHERE MfgName = 'Zeta'"));
            }
        }
    }
}
