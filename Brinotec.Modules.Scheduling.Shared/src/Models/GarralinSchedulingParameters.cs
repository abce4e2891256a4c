/*
 * Defines site-level scheduling settings tied to a medical center division, covering letter
 * handling, patient registration edits, file room list options, routing slip printing, waiting
 * periods and default printers. Every property of GarralinSchedulingParameters is virtual, so a
 * subclass can override any of them, and Device supplies the printer references.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    using Brinotec.Common;
    using Brinotec.Common.Models;

    /// <summary>
    /// Minimal named model used for the default health summary, walk-in and chart request printers.
    /// </summary>
    public class Device : Model<string>
    {
        public string Name { get; set; }
    }

    public class GarralinSchedulingParameters : Model<string>
    {
        public virtual MedicalCenterDivision Division { get; set; }

        public virtual bool? RemoveSalutationFromLetters { get; set; }

        public virtual bool AskLetterDuringMakeAppt { get; set; }

        public virtual bool? RestrictViewOfWhoMadeAppt { get; set; }

        public virtual int WaitingPeriodForNoshows { get; set; }

        public virtual PatientRegistrationEdit PatientRegistrationEdit { get; set; }

        public virtual bool? FileRoomUsesTerminalDigit { get; set; }

        public virtual DefaultFileRoomListSort DefaultFileRoomListSort { get; set; }

        public virtual ShortOrLongFormRs ShortOrLongFormRs { get; set; }
        
        public virtual bool PrintExtraRsForChart { get; set; }

        public virtual bool PrintHsWithRs { get; set; }

        public virtual Device DefaultHealthSummaryPrinter { get; set; }

        public virtual Device DefaultWalkinPrinter { get; set; }

        public virtual Device DefaultChartRequestPrinter { get; set; }

        public virtual TerminalType AproTerminalType { get; set; }

        public virtual int WaitingPeriodForAiu { get; set; }

        public virtual DefaultForRoutingSlipPrint DefaultForRoutingSlipPrint { get; set; }
    }
}
