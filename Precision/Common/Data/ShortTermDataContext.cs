/*
 * An Entity Framework Core context over the short-term database that maps tables, read-only views
 * and stored-procedure result shapes onto entity classes. OnModelCreating sets composite and
 * keyless keys and marks trigger-bearing tables, then forces every string column to non-Unicode.
 * Asynchronous saves go through an override that retries once after SQLExceptionCleaner cleans the
 * context, when the error is judged fixable. Stored procedures are run with FromSqlRaw against
 * sets of keyless result types, which are registered in the model so Set<T>() can reach them.
 */
using Microsoft.EntityFrameworkCore;
using Precision.Common;
using Precision.Data;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Precision.Common.Data
{
    public class ShortTermDataContext : DbContext
    {
        DbSet<PendingDealer_Result> PendingDealer_Results;

        public ShortTermDataContext() { }
        /// <summary>
        /// Used when options such as the connection are supplied from outside, typically by
        /// dependency injection.
        /// </summary>
        public ShortTermDataContext(DbContextOptions<ShortTermDataContext> options) : base(options) { }

        public virtual DbSet<StaleInvoice> StaleInvoices { get; set; }
        public virtual DbSet<WbdoCurrentOrderInvoice> WbdoCurrentOrderInvoices { get; set; }
        public virtual DbSet<RunDetail> RunDetails { get; set; }
        public virtual DbSet<ExtractHistory> ExtractHistory { get; set; }
        public virtual DbSet<ExtractAMPreview> ExtractAMPreviews { get; set; }
        public virtual DbSet<RunHistory> RunHistories { get; set; }
        public virtual DbSet<ExtractCommitment> ExtractCommitment { get; set; }
        public virtual DbSet<WbdoAllocation> WbdoAllocations { get; set; }
        /// <summary>
        /// The set is named for unscheduled orders but holds WbdoOrder rows, which the model maps
        /// to the Wbdo_Unscheduled_Order table.
        /// </summary>
        public virtual DbSet<WbdoOrder> WbdoUnscheduledOrders { get; set; }
        public virtual DbSet<WbdoOTDCommitment> WbdoOTDCommitments { get; set; }
        public virtual DbSet<WbdoOTDAllocation> WbdoOTDAllocations { get; set; }
        public virtual DbSet<WbdoOTDControl> WbdoOTDControls { get; set; }
        public virtual DbSet<vwRunHistory_Dealer> vwRunHistory_Dealer { get; set; }
        public virtual DbSet<vwRunHistory_Progress> vwRunHistory_Progress { get; set; }
        public virtual DbSet<AnalystOrder> AnalystOrders { get; set; }
        public virtual DbSet<vwAnalystOrder> vwAnalystOrders { get; set; }
        public virtual DbSet<EmailSending> EmailSending { get; set; }
        public virtual DbSet<ValteFenStatus> ValteFenStatuses { get; set; }
        public virtual DbSet<ValteFenProgress> ValteFenProgress { get; set; }
        public virtual DbSet<ExtractRTOM> ExtractRTOMs { get; set; }
        public virtual DbSet<vwWbdoOTDCommitment> vwWbdoOTDCommitments { get; set; }
        public virtual DbSet<EmailBuilderStatus> EmailBuilderStatus { get; set; }
        public virtual DbSet<vwValteFenProgressCounts> vwValteFenProgressCounts { get; set; }
        public virtual DbSet<AnalystOrderNumber> AnalystOrderNumbers { get; set; }

        DbSet<GetRunHistoryDetails_Results> RunHistoryDetails { get; set; }

        /// <summary>
        /// Runs raw SQL against a view by its three-part name and materializes the rows as
        /// WbdoOrder, so the view's columns must match that entity's mapped columns.
        /// </summary>
        [Obsolete("This is no longer in use")]
        public IQueryable<WbdoOrder> RapidReplenishment_WbdoOrders { get => WbdoUnscheduledOrders.FromSqlRaw("SELECT * FROM Short_Term_Data.dbo.vwExcel_RapidReplenishmentOrder"); }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<StaleInvoice>(entity =>
            {
                // Keyless view mapping, so EF can query StaleInvoice rows but never tracks or
                // saves them.
                entity.ToView("vwStaleInvoices").HasNoKey();
            });

            modelBuilder.Entity<vwAnalystOrder>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<ExtractHistory>(entity =>
            {
                // The key is the FileName and RunKey pair, so the same file can appear once per
                // run. HasTrigger tells the SQL Server provider the table has a trigger, so saves
                // avoid the OUTPUT clause that triggers break.
                entity.HasKey(e => new { e.FileName, e.RunKey });
                entity.ToTable("Extract_History", t => t.HasTrigger("Extract_History_Trigger"));
            });

            modelBuilder.Entity<ValteFenStatus>(entity =>
            {
                entity.HasKey(e => new { e.DealerCode, e.VehicleName });
            });

            modelBuilder.Entity<ValteFenProgress>(entity =>
            {
                entity.HasKey(e => new { e.DealerCode, e.VehicleName });
                entity.ToTable("ValteFen_Progress", t => t.HasTrigger("ValteFen_Progress_Trigger"));
            });

            modelBuilder.Entity<ExtractCommitment>(entity =>
            {
                entity.HasKey(e => e.FileNameId);
                // ValueGeneratedNever means the caller must set FileNameId before insert; EF will
                // not expect the database to generate it.
                entity.Property(e => e.FileNameId).IsUnicode(false).ValueGeneratedNever();
            });

            modelBuilder.Entity<WbdoOrder>(entity =>
            {
                entity.HasKey(x => new { x.CvosOrderRefId, x.DealerID });
                entity.ToTable("Wbdo_Unscheduled_Order", t => t.HasTrigger("Wbdo_Unscheduled_Order_Trigger"));
            });

            modelBuilder.Entity<ExtractAMPreview>(entity =>
            {
                entity.HasKey(e => new { e.ReportDate, e.DealerID, e.DealerCode, e.ModelYear, e.Scheduled, e.VehicleLine, e.Body, e.Item, e.CreatedDateTime });
            });

            modelBuilder.Entity<WbdoAllocation>(entity =>
            {
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<AnalystOrderNumber>(entity =>
            {
                entity.HasKey(e => new { e.DealerID, e.VehicleName });
                entity.ToTable("Analyst_Order_Number");
            });

            modelBuilder.Entity<vwRunHistory_Dealer>(entity =>
            {
                entity.HasNoKey();
                entity.ToView("vwRunHistory_Dealer");
            });

            modelBuilder.Entity<vwRunHistory_Progress>(entity =>
            {
                entity.HasNoKey();
                entity.ToView("vwRunHistory_Progress");
            });

            // Registering the procedure result type here puts it in the model, so
            // Set<GetRunHistoryDetails_Results>() can be queried without it being a public set.
            modelBuilder.Entity<GetRunHistoryDetails_Results>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<vwRunHistory_Dealer>(entity =>
            {
            });

            modelBuilder.Entity<WbdoOTDCommitment>(entity =>
            {
                // Keys given by property name are checked only when the model is built, so
                // renaming one of these properties fails at startup rather than at compile time.
                entity.HasKey(new[] {
                    "DealerID",
                    "RegAllocVlCode",
                    "EntityId"
                });
            });

            modelBuilder.Entity<WbdoOTDControl>(entity =>
            {
                entity.HasKey(new[] {
                    "DealerID",
                    "VehicleCatalogId",
                    "FeatureCode"
                });
                entity.ToTable("Wbdo_OTD_Control", t => t.HasTrigger("Wbdo_OTD_Control_Trigger"));
            });

            modelBuilder.Entity<WbdoOTDAllocation>(entity =>
            {
                entity.HasKey(new[] {
                    "DealerID",
                    "RegAllocVlCode"
                });
                entity.ToTable("Wbdo_OTD_Allocation", t => t.HasTrigger("Wbdo_OTD_Allocation_Trigger"));
            });

            // Runs after the composite key set for the same entity earlier, so the single ID
            // property ends up as the primary key in the built model.
            modelBuilder.Entity<ExtractAMPreview>(entity =>
            {
                entity.HasKey( new []{ 
                    "ID" 
                });
            });

            // Keyless, so the stored procedure's rows can be read through
            // Set<PendingDealer_Result>() without needing any key columns.
            modelBuilder.Entity<PendingDealer_Result>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<GetCurrentJobs_Result>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<vwWbdoOTDCommitment>(entity =>
            {
                entity.HasNoKey( );
            });

            modelBuilder.Entity<vwValteFenProgressCounts>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<EmailBuilderStatus>(entity =>
            {
                // Each row is identified by the DealerName and Week pair.
                entity.ToTable("Email_BuilderStatus").HasKey(x => new { x.DealerName, x.Week });
            });

            modelBuilder.Entity<AnalystOrder>(entity =>
            {
                entity.ToTable("Analyst_Order", t => t.HasTrigger("Analyst_Order_Trigger"));
            });

            modelBuilder.Entity<RunDetail>(entity =>
            {
                entity.ToTable("Run_Detail", t => t.HasTrigger("Run_Detail_Trigger"));
            });

            modelBuilder.Entity<ExtractRTOM>(entity =>
            {
                entity.ToTable("Extract_RTOM", t => t.HasTrigger("Extract_RTOM_Trigger"));
            });

            // Must stay the last step so it reaches every entity type registered above; each
            // string property becomes non-Unicode (varchar), so parameters EF sends match varchar
            // columns.
            modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties()).Where(x => x.ClrType == typeof(string)).ForEach(property => property.SetIsUnicode(false));
        }

        /// <summary>
        /// DbContext's token-only SaveChangesAsync calls this overload, so both async paths get the
        /// retry; synchronous SaveChanges does not pass through here.
        /// </summary>
        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            try
            {
                return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            }
            catch (DbUpdateException err)
            {
                string m;
                // Only errors the cleaner judges fixable are retried; any other DbUpdateException
                // goes straight to the rethrow below.
                if (SQLExceptionCleaner.IsAFixableError(err, out m))
                {
                    // The cleaner receives this context, so whatever it changes is in the same
                    // change tracker the retry then saves.
                    SQLExceptionCleaner.Clean(this);
                    // Retried once; a save that still fails throws its DbUpdateException.
                    return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);

                }
                // A bare throw keeps the original stack trace of the failed save.
                throw;
            }
        }

        DbSet<GetCurrentJobs_Result> CurrentJobs { get; set; }
        /// <summary>
        /// Runs the procedure synchronously and maps its columns by name onto the keyless
        /// GetCurrentJobs_Result type.
        /// </summary>
        public GetCurrentJobs_Result[] spGetCurrentJobs()
        {
            return Set<GetCurrentJobs_Result>().FromSqlRaw("EXEC GetCurrentJobs").ToArray();
        }

        public async Task<PendingDealer_Result[]> spGetPendingDealerIDsAsync(int runKey, System.Threading.CancellationToken cancellationToken)
        {
            // Hands off to the shared extension method, passing this context's keyless set so the
            // same procedure call is reused.
            return await Set<PendingDealer_Result>().spGetPendingDealerIDsAsync(runKey, cancellationToken);
        }
    }

    /// <summary>
    /// Result shape for GetCurrentJobs; the result code column is read straight into the
    /// ResultCodes enum.
    /// </summary>
    public class GetCurrentJobs_Result
    {
        public string AppName { get; set; }
        public int RunKey { get; set; }
        public ResultCodes ResultCode { get; set; }
    }

    public static class SharedProcedures
    {
        public static async Task<PendingDealer_Result[]> spGetPendingDealerIDsAsync(this DbSet<PendingDealer_Result> dbSet, int runKey, System.Threading.CancellationToken cancellationToken)
        {
            // The interpolated string has no holes, so it is a fixed text; runKey is sent as
            // parameter @p0, so a runKey of 42 runs the procedure with @p0 = 42 and the value is
            // never spliced into the SQL. SQL Server accepts a procedure name without EXEC when it
            // opens the batch.
            return await dbSet.FromSqlRaw($"Short_Term_Data.dbo.spGetPendingDealerIDs @p0", runKey).ToArrayAsync(cancellationToken);
        }
    }

    public class PendingDealer_Result : IDealerKey
    {
        public string DealerCode { get; set; }
        public int DealerID { get; set; }
        public DealerFeatures EnabledFeatures { get; set; }

        /// <summary>
        /// Formats as id then code, so DealerID 17 with DealerCode "ABC" prints "17:ABC".
        /// </summary>
        public override string ToString()
        {
            return $"{DealerID}:{DealerCode}";
        }
    }

    /// <summary>
    /// Keyless result shape for run-history details; ResultCode is a short here, unlike the enum
    /// used in GetCurrentJobs_Result.
    /// </summary>
    public class GetRunHistoryDetails_Results
    {
        public int RunKey { get; set; }
        public string DealerName { get; set; }
        public string DealerCode { get; set; }
        public short ResultCode { get; set; }
        public string ResultText { get; set; }
        public string Result { get; set; }
        public string Details { get; set; }
    }
}
