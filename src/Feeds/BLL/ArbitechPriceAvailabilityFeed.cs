/*
 * Turns a vendor CSV price and availability file into vendor product categories, products and
 * prices in the database. ProcessFile runs the steps in a fixed order:
 * CreateBulkInsertArbitechProductFile rewrites the CSV as a tab-delimited file, and
 * BulkInsertArbitechPriceAvailabilityRecords hands that file's path to a stored procedure. Only if
 * that bulk load completes do the category, product and price passes run, in that order. Each pass
 * reads its own stored-procedure result, upserts rows through ProductRepository, writes failed
 * rows to an error CSV and returns a FeedTaskStatus. OverallTaskStatus then folds those statuses
 * into TaskStatus. The steps share state inherited from BaseFeed: FeedVendorId, FileProcessDate,
 * file paths, TotalRecords, TotalErrors and the Worker used for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.IntegrationLibrary;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds;
using VaultDataLayer.Models;
using LINQtoCSV;
using System.IO;

using VaultDbModel;
using VaultIntegrationProcessor.Feeds.FileDefinitions;

namespace VaultIntegrationProcessor.Feeds.BLL
{
	/// <summary>
	/// Every step reports progress through ReportStatus, and TotalRecords and TotalErrors are
	/// overwritten by each step in turn, so they only describe the step that ran last.
	/// </summary>
	class ArbitechPriceAvailabilityFeed : BaseFeed
	{
		/// <summary>
		/// SourceApplicationName is set through the General class rather than an instance, and
		/// every error email below passes it as the source, so constructing the feed sets it for
		/// all later calls.
		/// </summary>
		public ArbitechPriceAvailabilityFeed()
		{
			Calvino.IntegrationLibrary.General.SourceApplicationName = "VendorProcessor";
		}

		/// <summary>
		/// When FileIsReadyToBeProcessed returns false nothing runs and TaskStatus is left as it
		/// was.
		/// </summary>
		public override void DoWork()
		{
			if (FileIsReadyToBeProcessed())
			{
				ProcessFile();
			}
		}

		#region Top Level Actions

		/// <summary>
		/// The early returns below for a failed file build or a cancellation skip FileCleanup,
		/// which is reached only when the method runs to its end.
		/// </summary>
		public override void ProcessFile()
		{
			// If the bulk load does not complete, the three pass statuses stay Unkown;
			// OverallTaskStatus still gives Failed, because the upload status is checked first.
			var statusUploadFile = FeedTaskStatus.Unkown;
			var statusProcessProduct = FeedTaskStatus.Unkown;
			var statusProcessProductCategory = FeedTaskStatus.Unkown;
			var statusProcessPrice = FeedTaskStatus.Unkown;

			#region Create Bulk Import Txt file

			// A false result means the CSV could not be read or the tab file could not be written;
			// the bulk load never runs in that case.
			if (!CreateBulkInsertArbitechProductFile())
			{
				ReportStatus(0, "Creation of Arbitech Product file failed.  No records will be processed.");
				this.TaskStatus = FeedTaskStatus.Failed;
				return;
			}
			
			// Cancellation is checked only once at this level; after this point each pass checks
			// it for itself before every row.
			if (Worker.CancellationPending)
			{
				ReportStatus(0, "Task cancelled.  No records were processed.");
				this.TaskStatus = FeedTaskStatus.Cancelled;
				return;
			}

			#endregion

			#region Bulk Insert Import file

			statusUploadFile = BulkInsertArbitechPriceAvailabilityRecords();

			// This message is reported whether the bulk load succeeded or failed; the status
			// decides what happens next.
			ReportStatus(0, "Bulk Arbitech Price Availability Import complete.");

			#endregion

			#region Process Price Availability

			// A failed or cancelled pass does not stop the next one. After a cancel, each later
			// pass sees CancellationPending on its first row and returns Cancelled at once. A pass
			// with zero rows never checks and returns Completed.
			if (statusUploadFile == FeedTaskStatus.Completed)
			{
				statusProcessProductCategory = ProcessArbitechProductCategories();
				statusProcessProduct = ProcessArbitechProducts();
				statusProcessPrice = ProcessArbitechPrices();
			}

			#endregion

			#region Overall Task Status

			// This overwrites any TaskStatus a pass set to Cancelled, and it also overwrites the
			// Failed that the bulk load sets when it throws.
			TaskStatus = OverallTaskStatus(statusUploadFile, statusProcessProductCategory, statusProcessProduct, statusProcessPrice);

			#endregion

			FileCleanup();
		}

		#endregion

		#region ProcessArbitechPrices

		/// <summary>
		/// Loads the vendor's price rows from spGetArbitechPriceUpdates and handles each one: it
		/// fetches the existing ProductPrice or creates one, copies Msrp and UnitCost when they
		/// differ, and saves. A row that throws becomes an error record; a throw outside the loop,
		/// such as during the fetch, makes the pass Failed.
		/// </summary>
		private FeedTaskStatus ProcessArbitechPrices()
		{
			ReportStatus(0, "Processing Arbitech Price updates.");
			var status = FeedTaskStatus.Unkown;
			var errors = new List<CsvArbitechPriceAvailabilityFile>();
			var skippedCategories = new List<string>();
			List<spGetArbitechPriceUpdates_Result> priceUpdates;

			try
			{
				priceUpdates = new List<spGetArbitechPriceUpdates_Result>();
				using (var db = new VaultDbContext())
				{
					var objectContext = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext;
					// ObjectContext.CommandTimeout is in seconds, so the stored procedure may run
					// for up to 15 minutes.
					objectContext.CommandTimeout = 900;
					priceUpdates = db.spGetArbitechPriceUpdates(FeedVendorId).Distinct().ToList();
				}

				TotalRecords = priceUpdates.Count();
				ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

				int count = 0;

				foreach (var item in priceUpdates)
				{
					try
					{
						count++;

						// The row has already been counted, so count-1 is the number done: a
						// cancel seen on the 5th row reports 4 processed.
						if (Worker.CancellationPending)
						{
							ReportStatus(0, "Task cancelled.  Only " + (count-1) + " Price updates were processed out of " + TotalRecords);
							TaskStatus = FeedTaskStatus.Cancelled;
							status = FeedTaskStatus.Cancelled;
							break;
						}

						// Progress is reported every 100 rows, for example after rows 100, 200 and
						// 300.
						if ((count) % 100 == 0)
						{
							ReportStatus(0, count + " Price updates processed");
						}

						ProductPrice destPrice = null;

						// Test for existence of existing ProductPrice
						if (item.ProductPriceId != null)
						{
							using (ProductRepository repo = new ProductRepository())
							{
								// If the repository returns null here, the Msrp comparison below
								// throws, and the per-row catch turns that into an error record.
								destPrice = repo.GetProductPriceById((int)item.ProductPriceId);
							}
                            
						}
						else
						{
							// New Product Price needed
							destPrice = new ProductPrice();
							// A new price is marked Added, with both dates set to the file's
							// process date rather than the current time.
							destPrice.ObjectState = ObjectState.Added;
							destPrice.CreateDate = this.FileProcessDate;
							destPrice.ModifyDate = this.FileProcessDate;
							destPrice.ProductId = item.ProductId; 
						}

						bool priceUpdate = false;

						if (destPrice.Msrp != item.Msrp)
						{
							destPrice.Msrp = item.Msrp;
							priceUpdate = true;
						}

						if (destPrice.UnitCost != item.UnitCost)
						{
							// The cast throws when UnitCost is null and differs from the stored
							// value; the per-row catch records that row as an error.
							destPrice.UnitCost = (decimal)item.UnitCost;
							priceUpdate = true;
						}

						// An Added price keeps Added so it is inserted, and ModifyDate on an
						// existing price moves only when a value really changed.
						if (priceUpdate && destPrice.ObjectState != ObjectState.Added)
						{
							destPrice.ObjectState = ObjectState.Modified;
							destPrice.ModifyDate = this.FileProcessDate;
						}

						// The save runs for every row, changed or not; ObjectState is the only
						// mark of what changed.
						using (ProductRepository repo = new ProductRepository())
						{
							repo.InsertOrUpdateProductPriceNew(destPrice);
						}
					}
					catch (Exception ex)
					{
						var error = new CsvArbitechPriceAvailabilityFile();
						error = CreateErrorRecord(item, GlobalMethods.FormatErrorMessage(ex));
						errors.Add(error);
					}
				}
			}
			catch (Exception ex)
			{
				// The error rows gathered before the throw are still written by the finally block.
				status = FeedTaskStatus.Failed;
				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - ProcessArbitechPrices", "An error occurred while proessing the file.");
				ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
			}
			finally
			{
				// The error file is written only when at least one row failed, so a clean run
				// leaves no error file behind.
				TotalErrors = errors.Count;

				if (TotalErrors > 0)
				{
					ErrorFileCsvContext.Write<CsvArbitechPriceAvailabilityFile>(errors, ErrorPriceFileName, CsvArbitechPriceAvailabilityFile.FileDescription);
					ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
				}

				// Only Unkown is turned into Completed or CompletedWithErrors, so a Cancelled or
				// Failed pass keeps that status even when it also has error rows.
				if (status == FeedTaskStatus.Unkown)
				{
					if (TotalErrors > 0)
					{
						status = FeedTaskStatus.CompletedWithErrors;
					}
					else
					{
						status = FeedTaskStatus.Completed;
					}
				}

				ReportStatus(0, "Finished processing Arbitech Price updates.");
				errors = null;
				priceUpdates = null;
			}

			return status;
		}

		/// <summary>
		/// Builds an error row in the same layout as the input CSV. Only the part numbers and the
		/// two prices are known here, with UnitCost going into listPrice. A null price becomes 0,
		/// every other field is blank or zero, and processingError carries the message.
		/// </summary>
		private CsvArbitechPriceAvailabilityFile CreateErrorRecord(spGetArbitechPriceUpdates_Result rec, string error)
		{
			CsvArbitechPriceAvailabilityFile record = new CsvArbitechPriceAvailabilityFile
			{
				mfg = string.Empty,
				mfgPn = rec.MfgPartNo,
				arbitechPn = rec.VendorSku,
				partDesc = string.Empty,
				listPrice = rec.UnitCost == null ? 0 : (decimal)rec.UnitCost,
				liquidationPrice = 0,
				mapPrice = 0,
				msrpPrice = rec.Msrp == null ? 0 : (decimal)rec.Msrp,
				upc = string.Empty,
				marketingDesc = string.Empty,
				masterCat = string.Empty,
				subCat = string.Empty,
				eol = string.Empty,
				partWeight = 0,
				shipWeight = 0,
				partLength = 0,
				partWidth = 0,
				partHeight = 0,
				shipVia = string.Empty,
				invAts = 0,
				invIb = 0,
				invIbDate = string.Empty,
				processingError = error
			};
			return record;
		}

		#endregion

		#region ProcessArbitechProducts

		/// <summary>
		/// Loads product rows from spGetArbitechProductUpdates for the vendor and process date. For
		/// each row it finds or creates the ProductParent by manufacturer part number and the
		/// vendor's Product under it. It then syncs the manufacturer name, description, dimensions
		/// and inventory, and saves the whole parent through InsertOrUpdateProductParent.
		/// </summary>
		private FeedTaskStatus ProcessArbitechProducts()
		{
			ReportStatus(0, "Processing Arbitech Product updates.");
			var status = FeedTaskStatus.Unkown;
			var errors = new List<CsvArbitechPriceAvailabilityFile>();
			List<spGetArbitechProductUpdates_Result> productUpdates;

			try
			{
				productUpdates = new List<spGetArbitechProductUpdates_Result>();
				using (var db = new VaultDbContext())
				{
					var objectContext = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext;
					objectContext.CommandTimeout = 900;
					productUpdates = db.spGetArbitechProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
				}

				TotalRecords = productUpdates.Count();
				ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

				int count = 0;

				foreach (var item in productUpdates)
				{
					try
					{
						count++;

						if (Worker.CancellationPending)
						{
							ReportStatus(0, "Task cancelled.  Only " + (count - 1) + " Product updates were processed out of " + TotalRecords);
							TaskStatus = FeedTaskStatus.Cancelled;
							status = FeedTaskStatus.Cancelled;
							break;
						}

						// Progress is reported every 200 rows here, against 100 for prices and 50
						// for categories.
						if ((count) % 200 == 0)
						{
							ReportStatus(0, count + " Product updates processed");
						}

						ProductParent destParent = null;

						using (ProductRepository repo = new ProductRepository())
						{
							// The lookup uses the part number as given, but new parents store it
							// upper-cased, so later files find it only if the repository matches
							// case-insensitively.
							destParent = repo.GetProductParentByMfgPartNo(item.MfgPartNo);
						}

						if (destParent == null)
						{
							// Create new parent
							destParent = new ProductParent();
							destParent.ObjectState = ObjectState.Added;
							destParent.CreateDate = this.FileProcessDate;
							destParent.CreateVendorId = this.FeedVendorId;
							// ToUpper throws on a null MfgPartNo; the per-row catch records that
							// row as an error.
							destParent.MfgPartNo = item.MfgPartNo.ToUpper();
						}

						Product destProduct = null;

						// The match needs the same vendor, the same VendorSku and a
						// case-insensitive part number. SingleOrDefault throws when two products
						// match, so the row becomes an error instead of updating one of them.
						destProduct = destParent.Products.Where(p => p.VendorId == this.FeedVendorId && p.VendorSku == item.VendorSku && p.MfgPartNo.ToUpper() == item.MfgPartNo.ToUpper()).SingleOrDefault();

						if (destProduct == null)
						{
							destProduct = new Product();
							destProduct.ObjectState = ObjectState.Added;
							destProduct.CreateDate = this.FileProcessDate;
							destProduct.ModifyDate = this.FileProcessDate;
							destProduct.Valid = true;
							destProduct.VendorId = this.FeedVendorId;
							destProduct.MfgPartNo = item.MfgPartNo.ToUpper();
							destProduct.VendorSku = item.VendorSku;
							// Adding the product to the parent's collection is what lets the
							// parent save below carry the new product.
							destParent.Products.Add(destProduct);
						}

						// In this pass priceUpdate tracks only the manufacturer-name change.
						bool priceUpdate = false;

						// The name is stored upper-cased, so the comparison uses the upper-cased
						// value: "Acme" against a stored "ACME" is no change. A null MfgName
						// throws here.
						if (destProduct.MfgName != item.MfgName.ToUpper())
						{
							destProduct.MfgName = item.MfgName.ToUpper();
							priceUpdate = true;
						}

						if (priceUpdate && destProduct.ObjectState != ObjectState.Added)
						{
							destProduct.ObjectState = ObjectState.Modified;
							destProduct.ModifyDate = this.FileProcessDate;
						}

						ProductDescription destDescription = null;

						destDescription = destProduct.ProductDescription;

						if (destDescription == null)
						{
							destDescription = new ProductDescription();
							destDescription.ObjectState = ObjectState.Added;
							destDescription.CreateDate = this.FileProcessDate;
							// New descriptions use 0 for CreateUser and ModifyUser, as the
							// modified branch below does.
							destDescription.CreateUser = 0;
							destDescription.ModifyDate = this.FileProcessDate;
							destDescription.ModifyUser = 0;
							destProduct.ProductDescription = destDescription;
						}

						bool descriptionUpdate = false;

						// The UPC is replaced only when the incoming value is non-empty after
						// ToStringForDatabase, so a blank UPC in the feed never clears a stored
						// one.
						if (destDescription.Upc != StringUtil.ToStringForDatabase(item.Upc) && !string.IsNullOrEmpty(StringUtil.ToStringForDatabase(item.Upc)))
						{
							destDescription.Upc = item.Upc;
							descriptionUpdate = true;
						}

						// The short and long descriptions are copied as they come, so a blank
						// value in the feed does overwrite a stored one.
						if (destDescription.ShortDescription != item.ShortDescription)
						{
							destDescription.ShortDescription = item.ShortDescription;
							descriptionUpdate = true;
						}

						if (destDescription.LongDescription != item.LongDescription)
						{
							destDescription.LongDescription = item.LongDescription;
							descriptionUpdate = true;
						}

					    // TechnicalSpecs and ImageUrl go through ToStringForDatabase both in the
					    // comparison and in the assignment, so a stored value already in that form
					    // counts as unchanged.
					    if (destDescription.TechnicalSpecs != StringUtil.ToStringForDatabase(item.TechnicalSpecs))
					    {
					        destDescription.TechnicalSpecs = StringUtil.ToStringForDatabase(item.TechnicalSpecs);
					        descriptionUpdate = true;
					    }

                        if (destDescription.ImageUrl != StringUtil.ToStringForDatabase(item.ImageUrl))
                        {
                            destDescription.ImageUrl = StringUtil.ToStringForDatabase(item.ImageUrl);
                            descriptionUpdate = true;
                        }

						if (destDescription.CategoryCode != item.CategoryCode)
						{
							destDescription.CategoryCode = item.CategoryCode;
							descriptionUpdate = true;
						}

						// These flags come in as values parsed by StringUtil.ToBoolean, and each
						// is compared and assigned in that parsed form.
						if (destDescription.VirtualProduct != StringUtil.ToBoolean(item.VirtualProduct))
						{
							destDescription.VirtualProduct = StringUtil.ToBoolean(item.VirtualProduct);
							descriptionUpdate = true;
						}

						if (destDescription.DropShip != StringUtil.ToBoolean(item.DropShip))
						{
							destDescription.DropShip = StringUtil.ToBoolean(item.DropShip);
							descriptionUpdate = true;
						}

						if (destDescription.Refurbished != StringUtil.ToBoolean(item.Refurbished))
						{
							destDescription.Refurbished = StringUtil.ToBoolean(item.Refurbished);
							descriptionUpdate = true;
						}

                        if (destDescription.Authorized != StringUtil.ToBoolean(item.Authorized))
                        {
                            destDescription.Authorized = StringUtil.ToBoolean(item.Authorized);
                            descriptionUpdate = true;
                        }

                        // DiscontinuedDate changes only when the flag itself flips: turning it on
                        // stamps FileProcessDate and turning it off clears the date. A product
                        // that stays discontinued across files keeps the date of the file that
                        // first set it.
                        if (destDescription.Discontinued != StringUtil.ToBoolean(item.Discontinued))
                        {
                            destDescription.Discontinued = StringUtil.ToBoolean(item.Discontinued);
                            descriptionUpdate = true;

                            if (StringUtil.ToBoolean(item.Discontinued))
                            {
                                if (destDescription.DiscontinuedDate == null || destDescription.DiscontinuedDate != this.FileProcessDate)
                                {
                                    destDescription.DiscontinuedDate = this.FileProcessDate;
                                    descriptionUpdate = true;
                                }
                            }
                            else
                            {
                                if (destDescription.DiscontinuedDate != null)
                                {
                                    destDescription.DiscontinuedDate = null;
                                    descriptionUpdate = true;
                                }
                            }
						}

                        if (destDescription.SpecialOrder != StringUtil.ToBoolean(item.SpecialOrder))
                        {
                            destDescription.SpecialOrder = StringUtil.ToBoolean(item.SpecialOrder);
                            descriptionUpdate = true;
                        }

                        if (destDescription.Returnable != StringUtil.ToBoolean(item.Returnable))
                        {
                            destDescription.Returnable = StringUtil.ToBoolean(item.Returnable);
                            descriptionUpdate = true;
                        }

                        if (destDescription.FreightException != StringUtil.ToBoolean(item.FreightException))
                        {
                            destDescription.FreightException = StringUtil.ToBoolean(item.FreightException);
                            descriptionUpdate = true;
                        }

                        if (destDescription.RequiresEndUserInfo != StringUtil.ToBoolean(item.RequiresEndUserInfo))
                        {
                            destDescription.RequiresEndUserInfo = StringUtil.ToBoolean(item.RequiresEndUserInfo);
                            descriptionUpdate = true;
                        }

						if (descriptionUpdate && destDescription.ObjectState != ObjectState.Added)
						{
							destDescription.ObjectState = ObjectState.Modified;
							destDescription.ModifyDate = this.FileProcessDate;
							destDescription.ModifyUser = 0;
						}

						ProductDimension destDimension = null;

						destDimension = destProduct.ProductDimension;

						if (destDimension == null)
						{
							destDimension = new ProductDimension();
							destDimension.ObjectState = ObjectState.Added;
							destDimension.CreateDate = this.FileProcessDate;
							destDimension.ModifyDate = this.FileProcessDate;
							destProduct.ProductDimension = destDimension;
						}

						bool dimensionUpdate = false;

						// The dimension values are copied directly from the row, nulls included.
						if (destDimension.Length != item.Length)
						{
							destDimension.Length = item.Length;
							dimensionUpdate = true;
						}

						if (destDimension.Width != item.Width)
						{
							destDimension.Width = item.Width;
							dimensionUpdate = true;
						}

						if (destDimension.Height != item.Height)
						{
							destDimension.Height = item.Height;
							dimensionUpdate = true;
						}

						if (destDimension.ShipWeight != item.ShipWeight)
						{
							destDimension.ShipWeight = item.ShipWeight;
							dimensionUpdate = true;
						}

                        if (dimensionUpdate && destDimension.ObjectState != ObjectState.Added)
						{
							destDimension.ObjectState = ObjectState.Modified;
							destDimension.ModifyDate = this.FileProcessDate;
						}

						ProductInventory destInventory = null;

						destInventory = destProduct.ProductInventory;

						if (destInventory == null)
						{
							destInventory = new ProductInventory();
							destInventory.ObjectState = ObjectState.Added;
							destInventory.CreateDate = this.FileProcessDate;
							destInventory.ModifyDate = this.FileProcessDate;
							destProduct.ProductInventory = destInventory;
						}

						bool inventoryUpdate = false;

						// The cast throws when QtyAvail is null and differs from the stored
						// quantity; the per-row catch records that row as an error.
						if (destInventory.QtyAvailable != item.QtyAvail)
						{
							destInventory.QtyAvailable = (int)item.QtyAvail;
							inventoryUpdate = true;
						}

						if (inventoryUpdate && destInventory.ObjectState != ObjectState.Added)
						{
							destInventory.ObjectState = ObjectState.Modified;
							destInventory.ModifyDate = this.FileProcessDate;
						}

					    try
					    {
					        using (ProductRepository repo = new ProductRepository())
					        {
					            // The parent carries the product, and through it the description,
					            // dimension and inventory attached above, so one call saves the
					            // whole set.
					            repo.InsertOrUpdateProductParent(destParent);
					        }
					    }
					    catch (Exception ex)
					    {
					        var error = new CsvArbitechPriceAvailabilityFile();
					        error = CreateErrorRecord(item, GlobalMethods.FormatErrorMessage(ex));
					        errors.Add(error);
					    }

					}
					catch (Exception ex)
					{
						var error = new CsvArbitechPriceAvailabilityFile();
						error = CreateErrorRecord(item, GlobalMethods.FormatErrorMessage(ex));
						errors.Add(error);
					}
				}
			}
			catch (Exception ex)
			{
				status = FeedTaskStatus.Failed;
				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - ProcessArbitechProducts", "An error occurred while proessing the file.");
				ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
			}
			finally
			{
				TotalErrors = errors.Count;

				if (TotalErrors > 0)
				{
					// Product errors go to their own file name, apart from the price and category
					// error files.
					ErrorFileCsvContext.Write<CsvArbitechPriceAvailabilityFile>(errors, ErrorProductFileName, CsvArbitechPriceAvailabilityFile.FileDescription);
					ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
				}

				if (status == FeedTaskStatus.Unkown)
				{
					if (TotalErrors > 0)
					{
						status = FeedTaskStatus.CompletedWithErrors;
					}
					else
					{
						status = FeedTaskStatus.Completed;
					}
				}

				ReportStatus(0, "Finished processing Arbitech Product updates.");
				errors = null;
				productUpdates = null;
			}

			return status;
		}

		/// <summary>
		/// Builds a product error row with most fields mapped back into the input CSV layout.
		/// CategoryCode fills both masterCat and subCat, Discontinued is written as text in eol,
		/// and a null price or quantity becomes 0.
		/// </summary>
		private CsvArbitechPriceAvailabilityFile CreateErrorRecord(spGetArbitechProductUpdates_Result rec, string error)
		{
			CsvArbitechPriceAvailabilityFile record = new CsvArbitechPriceAvailabilityFile
			{
				mfg = rec.MfgName,
				mfgPn = rec.MfgPartNo,
				arbitechPn = rec.VendorSku,
				partDesc = rec.ShortDescription,
				listPrice = rec.UnitCost == null ? 0 : (decimal)rec.UnitCost,
				liquidationPrice = 0,
				mapPrice = 0,
				msrpPrice = rec.Msrp == null ? 0 : (decimal)rec.Msrp,
				upc = rec.Upc,
				marketingDesc = rec.LongDescription,
				masterCat = rec.CategoryCode,
				subCat = rec.CategoryCode,
				eol = rec.Discontinued.ToString(),
				partWeight = 0,
				shipWeight = rec.ShipWeight,
				partLength = rec.Length,
				partWidth = rec.Width,
				partHeight = rec.Height,
				shipVia = string.Empty,
				invAts = rec.QtyAvail == null ? 0 : (int)rec.QtyAvail,
				invIb = 0,
				invIbDate = string.Empty,
				processingError = error
			};
			return record;
		}

		#endregion

		#region ProcessArbitechProductCategories

		/// <summary>
		/// Loads category rows from spGetArbitechProductCategoryUpdates for the vendor, without
		/// Distinct. It fetches the existing VendorProductCategory by id or creates one marked for
		/// export, then syncs the code and the three level descriptions.
		/// </summary>
		private FeedTaskStatus ProcessArbitechProductCategories()
		{
			ReportStatus(0, "Processing Arbitech Product Category updates.");
			var status = FeedTaskStatus.Unkown;
			var errors = new List<CsvVendorProductCategoryErrorFile>();
			List<spGetArbitechProductCategoryUpdates_Result> categoryUpdates;

			try
			{
				categoryUpdates = new List<spGetArbitechProductCategoryUpdates_Result>();
				using (var db = new VaultDbContext())
				{
					var objectContext = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext;
					objectContext.CommandTimeout = 900;
					categoryUpdates = db.spGetArbitechProductCategoryUpdates(FeedVendorId).ToList();
				}

				TotalRecords = categoryUpdates.Count();
				ReportStatus(0, "Processing " + TotalRecords + " total Product Category updates.");

				int count = 0;

				foreach (var item in categoryUpdates)
				{
					try
					{
						count++;

						if (Worker.CancellationPending)
						{
							ReportStatus(0, "Task cancelled.  Only " + (count - 1) + " Product Category updates were processed out of " + TotalRecords);
							TaskStatus = FeedTaskStatus.Cancelled;
							status = FeedTaskStatus.Cancelled;
							break;
						}

						if ((count) % 50 == 0)
						{
							ReportStatus(0, count + " Product Category updates processed");
						}

						VendorProductCategory destCategory = null;

						if (item.ProductCategoryId != null)
						{
							using (ProductRepository repo = new ProductRepository())
							{
							    // The cast assumes a value because the null case takes the else
							    // branch.
							    destCategory = repo.GetVendorProductCategory((int) item.ProductCategoryId);
							}
						}
						else
						{
						    destCategory = new VendorProductCategory();
						    destCategory.ObjectState = ObjectState.Added;
						    destCategory.CreateDate = this.FileProcessDate;
						    destCategory.ModifyDate = this.FileProcessDate;
						    destCategory.VendorId = FeedVendorId;
						    // New categories are always created with Export set to true and tied
						    // to the feed's vendor.
						    destCategory.Export = true;

						}


                        bool categoryUpdate = false;

                        // When the repository returns no category for an id, the row is skipped:
                        // it is not saved, not counted as an error, and leaves no trace in the
                        // error file.
                        if (destCategory != null)
						{
                            if (destCategory.Code != item.Code)
                            {
                                destCategory.Code = item.Code;
                                categoryUpdate = true;
                            }

						    if (destCategory.LevelOneDescription != item.LevelOneDescription)
						    {
						        destCategory.LevelOneDescription = item.LevelOneDescription;
						        categoryUpdate = true;
						    }

						    if (destCategory.LevelTwoDescription != item.LevelTwoDescription)
						    {
						        destCategory.LevelTwoDescription = item.LevelTwoDescription;
						        categoryUpdate = true;
						    }

						    // Only the level-three description is normalized through
						    // ToStringForDatabase; the code and the other two levels are compared
						    // as they come.
						    if (destCategory.LevelThreeDescription != StringUtil.ToStringForDatabase(item.LevelThreeDescription))
						    {
						        destCategory.LevelThreeDescription = StringUtil.ToStringForDatabase(item.LevelThreeDescription);
						        categoryUpdate = true;
						    }

						    if (categoryUpdate && destCategory.ObjectState != ObjectState.Added)
						    {
						        destCategory.ObjectState = ObjectState.Modified;
						        destCategory.ModifyDate = this.FileProcessDate;
						    }

						    try
						    {
						        using (ProductRepository repo = new ProductRepository())
						        {
						            repo.InsertOrUpdateVendorProductCategory(destCategory);
						        }
						    }
						    catch (Exception ex)
						    {
						        var error = new CsvVendorProductCategoryErrorFile();
						        error = CreateErrorRecord(item, GlobalMethods.FormatErrorMessage(ex));
						        errors.Add(error);
						    }
						}
					}
					catch (Exception ex)
					{
						var error = new CsvVendorProductCategoryErrorFile();
						error = CreateErrorRecord(item, GlobalMethods.FormatErrorMessage(ex));
						errors.Add(error);
					}
				}

				// Clearing the list here as well as in finally makes no difference to the result;
				// the count was already taken.
				categoryUpdates = null;
			}
			catch (Exception ex)
			{
				status = FeedTaskStatus.Failed;
				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - ProcessArbitechProducts", "An error occurred while proessing the file.");
				ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
			}
			finally
			{
				TotalErrors = errors.Count;

				if (TotalErrors > 0)
				{
					// Category errors use the CsvVendorProductCategoryErrorFile row type and their
					// own file name.
					ErrorFileCsvContext.Write<CsvVendorProductCategoryErrorFile>(errors, ErrorProductCategoryFileName, CsvArbitechPriceAvailabilityFile.FileDescription);
					ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
				}

				if (status == FeedTaskStatus.Unkown)
				{
					if (TotalErrors > 0)
					{
						status = FeedTaskStatus.CompletedWithErrors;
					}
					else
					{
						status = FeedTaskStatus.Completed;
					}
				}

				ReportStatus(0, "Finished processing Arbitech Product Category updates.");
				errors = null;
				categoryUpdates = null;
			}

			return status;
		}

		/// <summary>
		/// The category id is filled only for rows that matched an existing category; for new ones
		/// it is left at its default, and the level-three description is always blank.
		/// </summary>
		private CsvVendorProductCategoryErrorFile CreateErrorRecord(spGetArbitechProductCategoryUpdates_Result rec, string error)
		{
			CsvVendorProductCategoryErrorFile record = new CsvVendorProductCategoryErrorFile();

		    if (rec.ProductCategoryId != null)
		    {
		        record.productCategoryId = rec.ProductCategoryId.Value.ToString();
		    }
		    record.code = rec.Code;
			record.levelOneDescription = rec.LevelOneDescription;
			record.levelTwoDescription = rec.LevelTwoDescription;
			record.levelThreeDescription = string.Empty;
			record.processingError = error;
			return record;
		}

		#endregion

		/// <summary>
		/// Failed when the upload failed, or when any two of the three steps failed. A cancelled
		/// step gives Cancelled. A single failed step among the three, or any step completing with
		/// errors, gives CompletedWithErrors. Example: upload Completed, categories Completed,
		/// products Failed, prices Completed gives CompletedWithErrors.
		/// </summary>
		private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
		{
			// Unkown is only a starting value; every path below replaces it.
			FeedTaskStatus status = FeedTaskStatus.Unkown;

			if (statusImportProducts == FeedTaskStatus.Failed || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)
				|| (statusProcessPrices == FeedTaskStatus.Failed && (statusProcessProducts == FeedTaskStatus.Failed || statusProcessCategories == FeedTaskStatus.Failed)))
			{
				status = FeedTaskStatus.Failed;
			}
			else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
			{
				status = FeedTaskStatus.Cancelled;
			}
			else if ((statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessCategories == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors)
				|| ((statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed)
				|| (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) || 
				(statusProcessPrices == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed)))
			{
				status = FeedTaskStatus.CompletedWithErrors;
			}
			else
			{
				status = FeedTaskStatus.Completed;
			}

			return status;
		}

		#region BulkInsert Functions

		/// <summary>
		/// Runs spBulkInsertArbitechPriceAvailability on the tab file and reads the first value it
		/// returns. No value or -1 means Failed and sends an error email naming the source CSV. A
		/// throw also gives Failed, and any other value, 0 included, gives Completed.
		/// </summary>
		private FeedTaskStatus BulkInsertArbitechPriceAvailabilityRecords()
		{
			var status = FeedTaskStatus.Unkown;
			ReportStatus(0, "Beginning Arbitech Price Availability record import");
			try
			{
				int? bulkInsertStatus;

				using (var db = new VaultDbContext())
				{
					var objectContext = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext;
					objectContext.CommandTimeout = 900;
					bulkInsertStatus = db.spBulkInsertArbitechPriceAvailability(FileBulkImportFullPath).FirstOrDefault();
				}

			    if (bulkInsertStatus == null || bulkInsertStatus == -1)
				{
					ReportStatus(0, "Error performing Arbitech Price Availability record Import.  No records will be processed.");
					Calvino.EnterpriseLibrary.Email.SendErrorEmail(Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " BulkInsertArbitechPriceAvailabilityRecords", "Error performing TArbitech Price Availability record import.<br/><br />File Path: " + FileCsvFullPath);
					status = FeedTaskStatus.Failed;
				}
			}
			catch (Exception ex)
			{
				ReportStatus(0, "Error performing Bulk Arbitech Price Availability record import: " + GlobalMethods.FormatErrorMessage(ex));
				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " BulkInsertArbitechPriceAvailabilityRecords", "File Path: " + FileCsvFullPath);
				// ProcessFile replaces this TaskStatus with the combined result, so the returned
				// status is what counts.
				this.TaskStatus = FeedTaskStatus.Failed;
				status = FeedTaskStatus.Failed;
			}

			finally
			{
				if (status == FeedTaskStatus.Unkown)
				{
					status = FeedTaskStatus.Completed;
				}
			}

			return status;
		}

		/// <summary>
		/// Reads the CSV with LINQtoCSV using the file description, writes each record as one
		/// tab-separated line to FileBulkImportFullPath, and returns false after emailing when
		/// reading or writing throws.
		/// </summary>
		private bool CreateBulkInsertArbitechProductFile()
		{
			bool status = true;

			try
			{
                FileCsvDescription = VaultIntegrationProcessor.Feeds.FileDefinitions.CsvArbitechPriceAvailabilityFile.FileDescription;
				FileCsvContext = new CsvContext();
				// Read returns a lazy sequence that parses as it is enumerated, so Count and the
				// loop each parse the file. A data error can therefore surface in either place,
				// and both are inside this try.
				IEnumerable<CsvArbitechPriceAvailabilityFile> csvArbitechPriceFile = FileCsvContext.Read<CsvArbitechPriceAvailabilityFile>(FileCsvFullPath, FileCsvDescription);
				TotalRecords = csvArbitechPriceFile.Count();
				ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");
				int count = 0;
			    StringBuilder sb = new StringBuilder();
			    // Each of the 22 fields is followed by a tab, the last included, so every line
			    // ends with a tab before the newline, and the field order matches the members of
			    // the CSV record.
			    char tab = '\t';
			    var delimiter = tab.ToString();

				foreach (CsvArbitechPriceAvailabilityFile rec in csvArbitechPriceFile)
				{
					count++;
					if (count != 0)
					{
					    sb.Append(rec.mfg + delimiter);
					    sb.Append(rec.mfgPn + delimiter);
					    sb.Append(rec.arbitechPn + delimiter);
					    sb.Append(rec.partDesc + delimiter);
					    // Concatenating a decimal uses the current culture, so in a culture with a
					    // decimal comma 12.5 is written as 12,5.
					    sb.Append(rec.listPrice + delimiter);
					    sb.Append(rec.liquidationPrice + delimiter);
					    sb.Append(rec.mapPrice + delimiter);
					    sb.Append(rec.msrpPrice + delimiter);
					    sb.Append(rec.upc + delimiter);
					    sb.Append(rec.marketingDesc + delimiter);
					    sb.Append(rec.masterCat + delimiter);
					    sb.Append(rec.subCat + delimiter);
					    sb.Append(rec.eol + delimiter);
					    sb.Append(rec.partWeight + delimiter);
					    sb.Append(rec.shipWeight + delimiter);
					    sb.Append(rec.partLength + delimiter);
					    sb.Append(rec.partWidth + delimiter);
					    sb.Append(rec.partHeight + delimiter);
					    sb.Append(rec.shipVia + delimiter);
					    sb.Append(rec.invAts + delimiter);
					    sb.Append(rec.invIb + delimiter);
					    sb.Append(rec.invIbDate + delimiter);
					    sb.AppendLine();
					}
				}

				// StreamWriter replaces any file already at this path.
				using (StreamWriter outfile = new StreamWriter(FileBulkImportFullPath))
				{
					outfile.Write(sb.ToString());
				}
			}
			catch (AggregatedException ex)
			{
				// LINQtoCSV's AggregatedException carries the type name, file name and list of
				// inner exceptions in its Data dictionary, and this block reads all three from
				// there.
				var error = ex.Data["TypeName"].ToString();
				var fileName = ex.Data["FileName"].ToString();
				var fullError = String.Empty;

				var aggEx = (List<Exception>)ex.Data["InnerExceptionsList"];

				ReportStatus(0, "File failed to parse due to the following data issues: ");

				foreach (Exception innerEx in aggEx)
				{
					// The messages are joined with HTML breaks because the same text goes into the
					// error email body.
					fullError = fullError + GlobalMethods.FormatErrorMessage(innerEx) + "<br />";
					ReportStatus(0, "Error: " + fullError);
				}

				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - CreateBulkInsertArbitechPriceAvailabilityFile", "An error occurred while reading the file. " + fullError);
				// A false return makes ProcessFile set Failed and stop before the bulk load.
				this.TaskStatus = FeedTaskStatus.Failed;
				status = false;
			}
			catch (Exception ex)
			{
				Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - CreateBulkInsertArbitechPriceAvailabilityFile", "An error occurred while processing the file.");
				ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
				this.TaskStatus = FeedTaskStatus.Failed;
				status = false;
			}

			return status;
		}

		#endregion
	}
}
