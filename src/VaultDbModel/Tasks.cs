/*
 * Entity Framework row classes for scheduled tasks, the runs of each task, and two integration
 * views over task and parameter data. Task and TaskRun get their keys from the ClassNameId
 * convention. The view classes declare their keys by attribute because their id names don't fit
 * that convention.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    public class Task
    {
        public int TaskId { get; set; }
        public int EntityId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool IsFtp { get; set; }
        public string Frequency { get; set; }
        public int? Minutes { get; set; }
        public int? VendorId { get; set; }
        public bool Active { get; set; }
        public DateTime? LastRunDate { get; set; }
        public string LastRunResult { get; set; }
        public string LastRunDetails { get; set; }
        public DateTime? LastFileDate { get; set; }
        public string LastFileName { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }
        /// <summary>
        /// Left out of the table mapping, so an instance can carry a change-tracking state with no
        /// column behind it.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class TaskRun
    {
        public int TaskRunId { get; set; }
        public int TaskId { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime? FileDate { get; set; }
        public string Result { get; set; }
        public string LogDetails { get; set; }
    }

    public class vIntegrationTask
    {
        /// <summary>
        /// Needed because the convention would look for vIntegrationTaskId, which this class
        /// doesn't have.
        /// </summary>
        [Key]
        public int TaskId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool IsFtp { get; set; }
        public string Frequency { get; set; }
        public int? Minutes { get; set; }
        public DateTime? LastRunFileDate { get; set; }
        public string LastFileName { get; set; }
        public int? VendorId { get; set; }
        public bool EntityActive { get; set; }
        public bool TaskActive { get; set; }
    }

    public class vIntegrationParameter
    {
        /// <summary>
        /// TaskId and ParamName together form a composite key, in this order, so a row is
        /// identified by its task and parameter name.
        /// </summary>
        [Key, Column(Order = 0)]
        public int TaskId { get; set; }
        [Key, Column(Order = 1)]
        public string ParamName { get; set; }
        public string ParamValue { get; set; }
    }
}
