/*
 * Checks the vendor category feed tasks, which read a category file from a local folder, a zip or
 * an FTP server, write VendorProductCategories rows for one vendor and end with a status. Each
 * test stages the file and the task, runs the task through TestDb and checks the rows, the archive
 * folder and the status. AddLocalFeed is also used by the D&H and Etilize feed tests.
 */
using System.IO;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class CategoryFeedTests
    {
        /// <summary>Adds a local-file feed task whose last file date is older than any new file.</summary>
        internal static string AddLocalFeed(TestDb db, int taskId, string name, int vendorId, string fileName, string contents)
        {
            // dir + fileName relies on Folder returning a path that ends in a separator; the
            // year-2000 LastFileDate makes the freshly written file count as new.
            string dir = db.Folder("feed" + taskId);
            File.WriteAllText(dir + fileName, contents);
            db.AddTask(taskId, name, "Daily", 0, vendorId, "LocalFilePath", dir, "LocalFileName", fileName);
            db.Exec("UPDATE Tasks SET LastFileDate = '2000-01-01 00:00:00' WHERE TaskId = @p0", taskId);
            return dir;
        }

        /// <summary>
        /// Columns are the description, then the level one, two and three codes, with * for an
        /// unused level; the rows nest, so the third gets code 010203 (01 + 02 + 03) and the
        /// descriptions of both parents. After the run the file is gone from the folder and one
        /// copy sits in Archive.
        /// </summary>
        [Fact]
        public void IngramMicro_category_feed_builds_the_hierarchy_and_archives_the_file()
        {
            using (var db = new TestDb())
            {
                string dir = AddLocalFeed(db, 1, "IngramMicroCategoryFeed", 3, "IMCAT.TXT",
                    "Computers,01,*,*\nLaptops,01,02,*\nGaming Laptops,01,02,03\n");

                var worker = db.Run("IngramMicroCategoryFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories WHERE VendorId = 3"));
                Assert.Equal("Computers|Laptops|Gaming Laptops", db.Scalar("SELECT LevelOneDescription || '|' || LevelTwoDescription || '|' || LevelThreeDescription FROM VendorProductCategories WHERE Code = '010203'"));
                Assert.False(File.Exists(dir + "IMCAT.TXT"));
                Assert.Single(Directory.GetFiles(dir + "Archive"));
            }
        }

        /// <summary>
        /// The header names the columns, so their order may differ from the table's; existing row
        /// A1 is updated from Old to Networking rather than duplicated and B2 is added, giving two
        /// rows for vendor 4.
        /// </summary>
        [Fact]
        public void Synnex_category_feed_reads_by_header_and_updates_existing_rows()
        {
            using (var db = new TestDb())
            {
                db.Exec("INSERT INTO VendorProductCategories (VendorId, Code, LevelOneDescription, CreateDate, ModifyDate) VALUES (4, 'A1', 'Old', '2020-01-01', '2020-01-01')");
                AddLocalFeed(db, 1, "SynnexCategoryFeed", 4, "SYNCAT.CSV",
                    "Level1Description,CatCode,Level2Description,Level3Description,UNSPSC\nNetworking,A1,Switches,,43222612\nStorage,B2,,,\n");

                var worker = db.Run("SynnexCategoryFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories WHERE VendorId = 4"));
                Assert.Equal("Networking", db.Scalar("SELECT LevelOneDescription FROM VendorProductCategories WHERE Code = 'A1'"));
            }
        }

        /// <summary>
        /// Rows are category code and name, then subcategory code and name; both rows share PC, so
        /// PC is written once beside PCNB and PCDT, three rows in all.
        /// </summary>
        [Fact]
        public void DAndH_category_feed_without_header_adds_category_and_subcategory()
        {
            using (var db = new TestDb())
            {
                AddLocalFeed(db, 1, "DAndHCategoryFeed", 5, "DHCAT.TXT", "PC|Computers|PCNB|Notebooks\nPC|Computers|PCDT|Desktops\n");

                var worker = db.Run("DAndHCategoryFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories WHERE VendorId = 5"));
                Assert.Equal("Desktops", db.Scalar("SELECT LevelTwoDescription FROM VendorProductCategories WHERE Code = 'PCDT'"));
            }
        }

        /// <summary>
        /// Row B2 has an empty Level1Description; the whole read must fail and no row, not even the
        /// valid A1, may be written.
        /// </summary>
        [Fact]
        public void A_bad_row_fails_the_read_as_one_aggregated_error_and_writes_nothing()
        {
            using (var db = new TestDb())
            {
                AddLocalFeed(db, 1, "SynnexCategoryFeed", 4, "SYNCAT.CSV", "CatCode,Level1Description\nA1,Networking\nB2,\n");

                var worker = db.Run("SynnexCategoryFeed");

                Assert.Equal(FeedTaskStatus.Failed, worker.TaskStatus);
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories"));
            }
        }

        /// <summary>
        /// A LastFileDate in 2999 is later than the file's time, so the file is not new, the task
        /// ends FailedNoNewFile and no category is written.
        /// </summary>
        [Fact]
        public void An_unchanged_local_file_ends_FailedNoNewFile()
        {
            using (var db = new TestDb())
            {
                AddLocalFeed(db, 1, "DAndHCategoryFeed", 5, "DHCAT.TXT", "PC|Computers|PCNB|Notebooks\n");
                db.Exec("UPDATE Tasks SET LastFileDate = '2999-01-01 00:00:00' WHERE TaskId = 1");

                var worker = db.Run("DAndHCategoryFeed");

                Assert.Equal(FeedTaskStatus.FailedNoNewFile, worker.TaskStatus);
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories"));
            }
        }
    
        [Fact]
        public void Ftp_feed_downloads_a_new_file_and_retries_when_the_server_has_nothing_newer()
        {
            using (var db = new TestDb())
            {
                string ftpRoot = db.Folder("ftp"), local = db.Folder("intake");
                File.WriteAllText(ftpRoot + "IMCAT.TXT", "Computers,01,*,*\nLaptops,01,02,*\n");
                var ftp = RakutenExportTests.StartFtp(ftpRoot);
                // The FTP server is killed in finally so it stops even when an assertion throws.
                try
                {
                    db.AddTask(1, "IngramMicroCategoryFeed", "Daily", 0, 3, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "feed", "FtpPassword", "secret",
                        "FtpFileFolder", "/", "FtpFileName", "IMCAT.TXT", "LocalFilePath", local);
                    db.Exec("UPDATE Tasks SET IsFtp = 1");

                    var worker = db.Run("IngramMicroCategoryFeed");

                    Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                    Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories WHERE VendorId = 3"));
                    Assert.Single(Directory.GetFiles(local + "Archive"));

                    worker = db.Run("IngramMicroCategoryFeed");

                    Assert.Equal(FeedTaskStatus.FailedNoNewFile, worker.TaskStatus);
                    Assert.True(worker.RetryTask);
                    Assert.Equal(1, worker.RetryAttempts);
                }
                finally { ftp.Kill(); }
            }
        }

        /// <summary>
        /// No LastFileDate is set here; the task must unpack DHCAT.TXT from DHCAT.ZIP, and its one
        /// row yields two categories, PC and PCNB.
        /// </summary>
        [Fact]
        public void Zipped_local_file_is_extracted_and_processed()
        {
            using (var db = new TestDb())
            {
                string dir = db.Folder("feed1");
                using (var zip = new Ionic.Zip.ZipFile())
                {
                    zip.AddEntry("DHCAT.TXT", "PC|Computers|PCNB|Notebooks\n");
                    zip.Save(dir + "DHCAT.ZIP");
                }
                db.AddTask(1, "DAndHCategoryFeed", "Daily", 0, 5, "LocalFilePath", dir, "LocalFileName", "DHCAT.TXT", "LocalFileNameZip", "DHCAT.ZIP");

                var worker = db.Run("DAndHCategoryFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM VendorProductCategories WHERE VendorId = 5"));
            }
        }
    }
}
