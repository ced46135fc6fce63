/*
 * Keeps care-visit records in a local SQLite store through Azure Mobile Apps offline sync tables,
 * with one typed sync table per record kind, all held by one shared instance reached through
 * DefaultManager. The constructor builds the client and the store, defines each entity table,
 * hands the store to the sync context and then fetches every sync table handle, so every other
 * method depends on that setup. Each Add method is an upsert: it queries its table by a key,
 * copies the first match's Id onto the incoming item and updates, or inserts when nothing matches.
 * The Get methods filter one table by an appointment, shift or read flag and return an
 * ObservableCollection, or null when the query throws. A separate group of notification methods
 * inserts, updates, lists and deletes rows by their own Id and read flag.
 */
using CareWorker.LocalDB.Tables;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace CareWorker.LocalDB
{
    /// <summary>
    /// All methods share the sync table fields below, so every read and write made through one
    /// instance goes to the same local store; the eagerly built defaultInstance is the one handed
    /// out by DefaultManager.
    /// </summary>
    public class DBConnection
    {
        /// <summary>
        /// Owns the sync context, and every sync table below is obtained from it; CurrentClient
        /// returns this same object unchanged.
        /// </summary>
        private MobileServiceClient client;
        /// <summary>
        /// Besides holding appointments, this field is the only thing IsOfflineEnabled checks.
        /// </summary>
        private IMobileServiceSyncTable<AppointmentInfo> appointmentTable;
        /// <summary>
        /// Shared by two upserts with different keys: AddCheckedIn matches on AppointmentId, while
        /// AddFacilityCheckedIn matches on FacShiftId.
        /// </summary>
        private IMobileServiceSyncTable<CheckedIn> checkinTable;
        /// <summary>
        /// AddClockInTask keeps one row per pair of AppointmentId and QueId in this table.
        /// </summary>
        private IMobileServiceSyncTable<Clockin_CareTask> clockinTaskTable;
        private IMobileServiceSyncTable<ClockInTable> clockinTable;

        /// <summary>
        /// Upserted per QueId and AppointmentId, and also searched by QueId alone in
        /// GetActivityTaskName.
        /// </summary>
        private IMobileServiceSyncTable<YesNoTask> yesnoTask;
        /// <summary>
        /// AddYesNoSelectedTask keys this table on AppointmentId only, so it keeps one selection
        /// row per appointment.
        /// </summary>
        private IMobileServiceSyncTable<SelectedTask> selectedTask;

        /// <summary>
        /// Written with MedicationId as the key but read back by AppointmentId, so one appointment
        /// can hold several medication rows.
        /// </summary>
        private IMobileServiceSyncTable<MedicationTable> medicationTable;


        /// <summary>
        /// This table and the vitals tables after it are each upserted by AppointmentId, so each
        /// keeps one reading row per appointment and kind.
        /// </summary>
        private IMobileServiceSyncTable<VitalsWeight_Table> weightVitalsTable;
        private IMobileServiceSyncTable<VitalsBP_Table> vitalsBP_Table;
        private IMobileServiceSyncTable<BloodGlucose_Table> bloodGlucose;
        private IMobileServiceSyncTable<Respiration_Table> respiration_Table;
        /// <summary>
        /// Used by AddVitalsPulse and GetVitalsPulse.
        /// </summary>
        private IMobileServiceSyncTable<Vitals_Table> pulseTable;
        private IMobileServiceSyncTable<Temperature_Table> temperatures_Table;

        /// <summary>
        /// AddAlerts keeps one alert row per AppointmentId here.
        /// </summary>
        private IMobileServiceSyncTable<Alerts_Table> alert_Table;

        private IMobileServiceSyncTable<Wellness_Table> wellnessTable;
        private IMobileServiceSyncTable<Pain_Table> pain_Table;
        private IMobileServiceSyncTable<Wellness_Activity_Table> activityTable;
        /// <summary>
        /// Upserted by AppointmentId but listed by FacilityShiftId in GetClientsList.
        /// </summary>
        private IMobileServiceSyncTable<AppointmentInfo_Fac_Clients> facClientTable;

        /// <summary>
        /// Written by AddMilesExpenses and read by GetMilesExpenses.
        /// </summary>
        private IMobileServiceSyncTable<OtherComments_Table> otherComments_Table;
        private IMobileServiceSyncTable<Signature_Table> signature_Table;
        private IMobileServiceSyncTable<ClockOut_Table> clockoutTable;
        private IMobileServiceSyncTable<Alerts_EmergencyContacts> emergencyContactTable;
        private IMobileServiceSyncTable<Alerts_MedicalContacts> medicalContactTable;

        private IMobileServiceSyncTable<FeedingRecords_Table> feedingDataTable;

        private IMobileServiceSyncTable<Fac_Client_Notes_Table> fac_notes_Table;
        /// <summary>
        /// Keyed by AppointmentId plus DailyActivityId, so each appointment holds one row per daily
        /// activity.
        /// </summary>
        private IMobileServiceSyncTable<Fac_DailyActivities_Shift_Table> fac_DA_shift_Table;
        private IMobileServiceSyncTable<Fac_Client_Attendance_Table> fac_CL_Attendance_Table;

        /// <summary>
        /// Unlike the other tables, rows here are written and deleted by their own Id and listed by
        /// FlagRead rather than by an appointment.
        /// </summary>
        private IMobileServiceSyncTable<NotificationTable> notificationTable;

        /// <summary>
        /// Relative SQLite file name handed to MobileServiceSQLiteStore; every table defined in the
        /// constructor lives in this one file.
        /// </summary>
        private const string offlineDbPath = "localAppointment.db";
        /// <summary>
        /// Created when the class is first used, so the client, store and table setup in the
        /// constructor runs for this shared instance before DefaultManager can return it.
        /// </summary>
        private static DBConnection defaultInstance = new DBConnection();
        /// <summary>
        /// The order of steps matters: the store must have each entity table defined before the
        /// sync context is initialized with it, and the sync table handles are fetched from the
        /// same client afterwards.
        /// </summary>
        public DBConnection()
        {
            // The client is bound to one fixed service address for the lifetime of this instance.
            this.client = new MobileServiceClient("https://stagingapi.example");
            // Opens the local SQLite file named by offlineDbPath as the backing store for all sync
            // tables.
            var store = new MobileServiceSQLiteStore(offlineDbPath);
            // Each DefineTable call registers one entity type's columns with the store; an entity
            // type not defined here has no local table behind its sync table.
            store.DefineTable<AppointmentInfo>();
            store.DefineTable<CheckedIn>();
            store.DefineTable<Clockin_CareTask>();
            store.DefineTable<ClockInTable>();
            store.DefineTable<YesNoTask>();
            store.DefineTable<SelectedTask>();
            store.DefineTable<MedicationTable>();
            store.DefineTable<VitalsWeight_Table>();
            store.DefineTable<VitalsBP_Table>();
            store.DefineTable<BloodGlucose_Table>();
            store.DefineTable<Respiration_Table>();
            store.DefineTable<Vitals_Table>();
            store.DefineTable<Temperature_Table>();
            store.DefineTable<Alerts_Table>();
            store.DefineTable<Wellness_Table>();
            store.DefineTable<Pain_Table>();
            store.DefineTable<Wellness_Activity_Table>();
            store.DefineTable<OtherComments_Table>();
            store.DefineTable<Signature_Table>();
            store.DefineTable<ClockOut_Table>();
            store.DefineTable<AppointmentInfo_Fac_Clients>();
            store.DefineTable<Alerts_EmergencyContacts>();
            store.DefineTable<Alerts_MedicalContacts>();

            store.DefineTable<FeedingRecords_Table>();

            store.DefineTable<Fac_Client_Notes_Table>();
            store.DefineTable<Fac_DailyActivities_Shift_Table>();
            store.DefineTable<Fac_Client_Attendance_Table>();

            store.DefineTable<NotificationTable>();

            // Hands the fully defined store to the client's sync context; every sync table fetched
            // below reads and writes through this context.
            this.client.SyncContext.InitializeAsync(store);

            // GetSyncTable returns typed handles over the local tables; each field is assigned
            // once here and no method in the class reassigns it.
            this.appointmentTable = this.client.GetSyncTable<AppointmentInfo>();
            this.checkinTable = this.client.GetSyncTable<CheckedIn>();
            this.clockinTaskTable = this.client.GetSyncTable<Clockin_CareTask>();
            this.clockinTable = this.client.GetSyncTable<ClockInTable>();
            this.yesnoTask = this.client.GetSyncTable<YesNoTask>();
            this.selectedTask = this.client.GetSyncTable<SelectedTask>();
            this.medicationTable = this.client.GetSyncTable<MedicationTable>();

            this.weightVitalsTable = this.client.GetSyncTable<VitalsWeight_Table>();
            this.vitalsBP_Table = this.client.GetSyncTable<VitalsBP_Table>();
            this.bloodGlucose = this.client.GetSyncTable<BloodGlucose_Table>();
            this.respiration_Table = this.client.GetSyncTable<Respiration_Table>();
            this.temperatures_Table = this.client.GetSyncTable<Temperature_Table>();
            this.pulseTable = this.client.GetSyncTable<Vitals_Table>();

            this.alert_Table = this.client.GetSyncTable<Alerts_Table>();

            this.wellnessTable = this.client.GetSyncTable<Wellness_Table>();
            this.pain_Table = this.client.GetSyncTable<Pain_Table>();
            this.activityTable = this.client.GetSyncTable<Wellness_Activity_Table>();

            //miles table
            this.otherComments_Table = this.client.GetSyncTable<OtherComments_Table>();

            this.signature_Table = this.client.GetSyncTable<Signature_Table>();

            this.clockoutTable = this.client.GetSyncTable<ClockOut_Table>();
            this.facClientTable = this.client.GetSyncTable<AppointmentInfo_Fac_Clients>();
            this.emergencyContactTable = this.client.GetSyncTable<Alerts_EmergencyContacts>();
            this.medicalContactTable = this.client.GetSyncTable<Alerts_MedicalContacts>();

            this.feedingDataTable = this.client.GetSyncTable<FeedingRecords_Table>();

            this.fac_notes_Table = this.client.GetSyncTable<Fac_Client_Notes_Table>();
            this.fac_DA_shift_Table = this.client.GetSyncTable<Fac_DailyActivities_Shift_Table>();
            this.fac_CL_Attendance_Table = this.client.GetSyncTable<Fac_Client_Attendance_Table>();

            this.notificationTable = this.client.GetSyncTable<NotificationTable>();

        }

        /// <summary>
        /// Static accessor for the single instance built when the class is first used.
        /// </summary>
        public static DBConnection DefaultManager
        {
            get { return defaultInstance; }
            private set { defaultInstance = value; }
        }

        /// <summary>
        /// Returns the client whose sync context holds every table, so work done through it shares
        /// this local store.
        /// </summary>
        public MobileServiceClient CurrentClient
        {
            get { return client; }
        }

        /// <summary>
        /// True once the constructor has assigned the appointment sync table; it does not look at
        /// any other table and does not query the store.
        /// </summary>
        public bool IsOfflineEnabled
        {
            get { return appointmentTable != null; }
        }

        #region Insert data to azure and local
        //--First entry of appointment table
        public async Task AddNewAppointment(AppointmentInfo item)
        {
            // Upsert keyed by AppointmentId compared as text. If a local row already has that id,
            // its Id is copied onto the incoming item so UpdateAsync replaces that row; otherwise
            // the item is inserted as a new row. For example, a second save for appointment 17
            // updates the row from the first save instead of adding another. The caller's object
            // is modified, and nothing is caught, so any failure reaches the awaiting caller.
            IEnumerable<AppointmentInfo> appointment = await this.appointmentTable
                .Where(AppointmentInfo => AppointmentInfo.AppointmentId == "" + item.AppointmentId)
                .ToEnumerableAsync();
            if (appointment.Any())
            {
                // UpdateAsync finds the row to replace by Id, so the existing row's Id must be
                // copied onto the item first; when several rows share the AppointmentId, only the
                // first one returned is replaced.
                item.Id = appointment.ToList()[0].Id;
                await appointmentTable.UpdateAsync(item);
            }
            else
            {
                await this.appointmentTable.InsertAsync(item);
            }
        }

        /// <summary>
        /// Returns every stored appointment whose FromDate is not null; the result is an empty
        /// collection when none qualify and null when the query throws.
        /// </summary>
        public async Task<ObservableCollection<AppointmentInfo>> GetOfflineAppointment(string startDate)
        {
            try
            {
                var data = new ObservableCollection<AppointmentInfo>(await this.appointmentTable
                     .Where(AppointmentInfo => AppointmentInfo.FromDate != null)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            // Reached only after one of the catch blocks has discarded an exception, so callers
            // must tell null (a failed query) apart from an empty collection (no rows).
            return null;

        }
        /// <summary>
        /// Reports whether any local appointment row has the given AppointmentId; false covers both
        /// the case of no match and the case of a thrown exception.
        /// </summary>
        public async Task<bool> GetOfflineAppointmentID(string aptId)
        {
            try
            {
                var data = new ObservableCollection<AppointmentInfo>(await this.appointmentTable
                     .Where(AppointmentInfo => AppointmentInfo.AppointmentId == "" + aptId)
                     .ToEnumerableAsync()).ToList();
                if (data.Any())
                {
                    return true;
                }
                return false;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            // Reached only after an exception has been discarded, which makes a failed lookup look
            // the same as a missing appointment.
            return false;

        }



        /// <summary>
        /// Exact text equality on FromDate, so startDate must use the same format as the stored
        /// value; a differently formatted value gives an empty collection, and any exception gives
        /// null.
        /// </summary>
        public async Task<ObservableCollection<AppointmentInfo>> GetOfflineDateAppointment(string startDate)
        {
            try
            {
                var data = new ObservableCollection<AppointmentInfo>(await this.appointmentTable
                     .Where(AppointmentInfo => AppointmentInfo.FromDate == "" + startDate)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;

        }

        //-Checok=In-(Start-Shift)
        public async Task AddCheckedIn(CheckedIn checkedIn)
        {
            // Same upsert as AddNewAppointment with the branches reversed: insert when no check-in
            // exists for the AppointmentId, otherwise overwrite the first match, which keeps one
            // row per appointment. AddFacilityCheckedIn writes to this same table but matches on
            // FacShiftId.
            IEnumerable<CheckedIn> appointment = await this.checkinTable
                .Where(CheckedIn => CheckedIn.AppointmentId == "" + checkedIn.AppointmentId)
                .ToEnumerableAsync();
            if (!appointment.Any())
            {
                await this.checkinTable.InsertAsync(checkedIn);
            }
            else
            {
                checkedIn.Id = appointment.ToList()[0].Id;
                await checkinTable.UpdateAsync(checkedIn);
            }
        }


        /// <summary>
        /// Returns the check-in rows for one appointment, which is zero or one row when every write
        /// has gone through AddCheckedIn; null means the query threw.
        /// </summary>
        public async Task<ObservableCollection<CheckedIn>> GetCheckedIn(string aptID)
        {
            try
            {
                var data = new ObservableCollection<CheckedIn>(await this.checkinTable
                     .Where(CheckedIn => CheckedIn.AppointmentId == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //-ClockIn Task List-
        public async Task AddClockInTask(Clockin_CareTask clockin_Care)
        {
            // The key is the pair of AppointmentId and QueId, both compared as text, so each
            // question of an appointment gets its own row. For example, QueId 3 and QueId 4 under
            // one appointment give two rows, while saving QueId 3 again updates the first of them.
            IEnumerable<Clockin_CareTask> careTask = await this.clockinTaskTable
                .Where(Clockin_CareTask => Clockin_CareTask.AppointmentId == "" + clockin_Care.AppointmentId && Clockin_CareTask.QueId == "" + clockin_Care.QueId)
                .ToEnumerableAsync();
            if (!careTask.Any())
            {
                await this.clockinTaskTable.InsertAsync(clockin_Care);
            }
            else
            {
                clockin_Care.Id = careTask.ToList()[0].Id;
                await this.clockinTaskTable.UpdateAsync(clockin_Care);
            }
        }

        /// <summary>
        /// Returns every task row for the appointment, one per QueId when written through
        /// AddClockInTask; null on exception.
        /// </summary>
        public async Task<ObservableCollection<Clockin_CareTask>> GetClockInTask(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Clockin_CareTask>(await this.clockinTaskTable
                     .Where(Clockin_CareTask => Clockin_CareTask.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //-ClockIn Button List
        public async Task AddClockIn(ClockInTable clockin)
        {
            // One clock-in row per AppointmentId: the existing row's Id is reused so that the
            // update replaces it rather than adding a row.
            IEnumerable<ClockInTable> careTask = await this.clockinTable
                .Where(ClockInTable => ClockInTable.AppointmentId == "" + clockin.AppointmentId)
                .ToEnumerableAsync();
            if (!careTask.Any())
            {
                await this.clockinTable.InsertAsync(clockin);
            }
            else
            {
                clockin.Id = careTask.ToList()[0].Id;
                await this.clockinTable.UpdateAsync(clockin);
            }
        }

        /// <summary>
        /// Null only when the query throws; an appointment with no clock-in gives an empty
        /// collection.
        /// </summary>
        public async Task<ObservableCollection<ClockInTable>> GetClockins(string aptId)
        {
            try
            {
                var data = new ObservableCollection<ClockInTable>(await this.clockinTable
                     .Where(ClockInTable => ClockInTable.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        //-- Yes/No Task
        public async Task AddYesNoTask(YesNoTask task)
        {
            // QueId is compared as text, but AppointmentId is compared directly with the item's
            // value, so both sides must already hold the same representation for a match to be
            // found.
            IEnumerable<YesNoTask> tasklist = await this.yesnoTask
                .Where(YesNoTask => YesNoTask.QueId == "" + task.QueId && YesNoTask.AppointmentId == task.AppointmentId)
                .ToEnumerableAsync();
            if (!tasklist.Any())
            {
                await this.yesnoTask.InsertAsync(task);
            }
            else
            {
                task.Id = tasklist.ToList()[0].Id;
                await this.yesnoTask.UpdateAsync(task);
            }
        }

        /// <summary>
        /// Lists the yes/no task rows for one appointment across all of its QueIds; null on
        /// exception.
        /// </summary>
        public async Task<ObservableCollection<YesNoTask>> GetYesNoTasks(string aptId)
        {
            try
            {
                var data = new ObservableCollection<YesNoTask>(await this.yesnoTask
                     .Where(YesNoTask => YesNoTask.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }



        /// <summary>
        /// Runs the same query on selectedTask as GetYesNoSelectedTasks: rows whose AppointmentId
        /// matches as text, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<SelectedTask>> GetSelectedTasks(string aptId)
        {
            try
            {
                var data = new ObservableCollection<SelectedTask>(await this.selectedTask
                     .Where(SelectedTask => SelectedTask.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public async Task AddYesNoSelectedTask(SelectedTask selected)
        {
            // Only AppointmentId forms the key, so a later selection for the same appointment
            // overwrites the earlier row rather than adding one.
            IEnumerable<SelectedTask> tasklist = await this.selectedTask
                .Where(SelectedTask => SelectedTask.AppointmentId == "" + selected.AppointmentId)
                .ToEnumerableAsync();
            if (!tasklist.Any())
            {
                await this.selectedTask.InsertAsync(selected);
            }
            else
            {
                selected.Id = tasklist.ToList()[0].Id;
                await this.selectedTask.UpdateAsync(selected);
            }
        }



        /// <summary>
        /// Looks up a task by QueId across all appointments and returns the Questions text of the
        /// first match. When nothing matches it returns a single space, so callers never get null
        /// from a completed call. Exceptions are not caught here and reach the caller.
        /// </summary>
        public async Task<string> GetActivityTaskName(string queID)
        {
            IEnumerable<YesNoTask> tasklist = await this.yesnoTask
                .Where(YesNoTask => YesNoTask.QueId == "" + queID)
                .ToEnumerableAsync();
            if (tasklist.Any())
            {
                return tasklist.ToList()[0].Questions;
            }
            return " ";
        }



        /// <summary>
        /// Returns null on exception and an empty collection when the appointment has no selection
        /// row.
        /// </summary>
        public async Task<ObservableCollection<SelectedTask>> GetYesNoSelectedTasks(string aptId)
        {
            try
            {
                var data = new ObservableCollection<SelectedTask>(await this.selectedTask
                     .Where(SelectedTask => SelectedTask.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        // Health Record-Medications 
        public async Task AddMedications(MedicationTable medication)
        {
            // Medications are matched on MedicationId alone, not on the appointment. Saving a
            // medication id that is already stored under another appointment therefore updates
            // that row, which then takes this item's AppointmentId along with its other fields.
            IEnumerable<MedicationTable> vitals = await this.medicationTable
                .Where(MedicationTable => MedicationTable.MedicationId == "" + medication.MedicationId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.medicationTable.InsertAsync(medication);
            }
            else
            {
                medication.Id = vitals.ToList()[0].Id;
                await this.medicationTable.UpdateAsync(medication);
            }
        }

        /// <summary>
        /// Filters on AppointmentId, so it returns every medication row currently attached to that
        /// appointment; null on exception.
        /// </summary>
        public async Task<ObservableCollection<MedicationTable>> GetMedications(string aptId)
        {
            try
            {
                var data = new ObservableCollection<MedicationTable>(await this.medicationTable
                     .Where(MedicationTable => MedicationTable.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        // ---Vitals Local DB
        // Weight
        public async Task AddVitalsWeight(VitalsWeight_Table weight_Table)
        {
            // This method and each vitals Add method after it up to AddVitalsPulse follow one
            // pattern: one row per AppointmentId in its own table, replaced on every later save,
            // so only the latest reading of that kind is kept for an appointment.
            IEnumerable<VitalsWeight_Table> vitals = await this.weightVitalsTable
                .Where(VitalsWeight_Table => VitalsWeight_Table.AppointmentId == "" + weight_Table.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.weightVitalsTable.InsertAsync(weight_Table);
            }
            else
            {
                weight_Table.Id = vitals.ToList()[0].Id;
                await this.weightVitalsTable.UpdateAsync(weight_Table);
            }
        }


        /// <summary>
        /// The collection holds zero or one row when all writes go through AddVitalsWeight; null
        /// means the query threw.
        /// </summary>
        public async Task<ObservableCollection<VitalsWeight_Table>> GetVitalsWeight(string aptId)
        {
            try
            {
                var data = new ObservableCollection<VitalsWeight_Table>(await this.weightVitalsTable
                     .Where(VitalsWeight_Table => VitalsWeight_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        // BP
        public async Task AddVitalsBP(VitalsBP_Table bP_Table)
        {
            // Upsert keyed by AppointmentId in the same shape as AddVitalsWeight; the incoming
            // item's Id is overwritten when a row exists.
            IEnumerable<VitalsBP_Table> vitals = await this.vitalsBP_Table
                .Where(VitalsBP_Table => VitalsBP_Table.AppointmentId == "" + bP_Table.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.vitalsBP_Table.InsertAsync(bP_Table);
            }
            else
            {
                bP_Table.Id = vitals.ToList()[0].Id;
                await this.vitalsBP_Table.UpdateAsync(bP_Table);
            }

        }

        /// <summary>
        /// Empty collection when no reading is stored for the appointment, null when the query
        /// throws.
        /// </summary>
        public async Task<ObservableCollection<VitalsBP_Table>> GetVitalsBP(string aptId)
        {
            try
            {
                var data = new ObservableCollection<VitalsBP_Table>(await this.vitalsBP_Table
                     .Where(VitalsBP_Table => VitalsBP_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        // Glucose
        public async Task AddVitalsGlucose(BloodGlucose_Table bloodGlucose_)
        {
            // Upsert keyed by AppointmentId on the bloodGlucose table; a later save for the same
            // appointment replaces the stored reading.
            IEnumerable<BloodGlucose_Table> vitals = await this.bloodGlucose
                .Where(BloodGlucose_Table => BloodGlucose_Table.AppointmentId == "" + bloodGlucose_.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.bloodGlucose.InsertAsync(bloodGlucose_);
            }
            else
            {
                bloodGlucose_.Id = vitals.ToList()[0].Id;
                await this.bloodGlucose.UpdateAsync(bloodGlucose_);
            }
        }
        /// <summary>
        /// Returns the glucose rows for the appointment, or null when the query throws.
        /// </summary>
        public async Task<ObservableCollection<BloodGlucose_Table>> GetVitalsGlucose(string aptID)
        {
            try
            {
                var data = new ObservableCollection<BloodGlucose_Table>(await this.bloodGlucose
                     .Where(BloodGlucose_Table => BloodGlucose_Table.AppointmentId == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        // Respiration rate

        public async Task AddVitalsRespiration(Respiration_Table respiration)
        {
            // Upsert keyed by AppointmentId on respiration_Table, following the same
            // insert-or-replace steps as the other vitals.
            IEnumerable<Respiration_Table> vitals = await this.respiration_Table
                .Where(Respiration_Table => Respiration_Table.AppointmentId == "" + respiration.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.respiration_Table.InsertAsync(respiration);
            }
            else
            {
                respiration.Id = vitals.ToList()[0].Id;
                await this.respiration_Table.UpdateAsync(respiration);
            }
        }

        /// <summary>
        /// Returns the respiration rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Respiration_Table>> GetVitalsRespiration(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Respiration_Table>(await this.respiration_Table
                     .Where(Respiration_Table => Respiration_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        // Temperature
        public async Task AddVitalsTemp(Temperature_Table temperature)
        {
            // Upsert keyed by AppointmentId on temperatures_Table; the caller's object takes the
            // stored row's Id when one exists.
            IEnumerable<Temperature_Table> vitals = await this.temperatures_Table
                .Where(Temperature_Table => Temperature_Table.AppointmentId == "" + temperature.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.temperatures_Table.InsertAsync(temperature);
            }
            else
            {
                temperature.Id = vitals.ToList()[0].Id;
                await this.temperatures_Table.UpdateAsync(temperature);
            }
        }

        /// <summary>
        /// Returns the temperature rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Temperature_Table>> GetVitalsTemp(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Temperature_Table>(await this.temperatures_Table
                     .Where(Temperature_Table => Temperature_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //Pulse
        public async Task AddVitalsPulse(Vitals_Table pulse)
        {
            // Upsert keyed by AppointmentId on pulseTable, so one pulse row is kept per
            // appointment.
            IEnumerable<Vitals_Table> vitals = await this.pulseTable
                .Where(Vitals_Table => Vitals_Table.AppointmentId == "" + pulse.AppointmentId)
                .ToEnumerableAsync();

            if (!vitals.Any())
            {
                await this.pulseTable.InsertAsync(pulse);
            }
            else
            {
                pulse.Id = vitals.ToList()[0].Id;
                await this.pulseTable.UpdateAsync(pulse);
            }
        }

        /// <summary>
        /// Returns the pulse rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Vitals_Table>> GetVitalsPulse(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Vitals_Table>(await this.pulseTable
                     .Where(Vitals_Table => Vitals_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }



        //Alert
        public async Task AddAlerts(Alerts_Table alerts)
        {
            // One alert row per AppointmentId; a new save replaces every field of the earlier row,
            // not just the changed ones.
            IEnumerable<Alerts_Table> alertData = await this.alert_Table
                .Where(Alerts_Table => Alerts_Table.AppointmentId == "" + alerts.AppointmentId)
                .ToEnumerableAsync();

            if (!alertData.Any())
            {
                await this.alert_Table.InsertAsync(alerts);
            }
            else
            {
                alerts.Id = alertData.ToList()[0].Id;
                await this.alert_Table.UpdateAsync(alerts);
            }
        }


        /// <summary>
        /// Returns the alert rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Alerts_Table>> GetAlerts(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Alerts_Table>(await this.alert_Table
                     .Where(Alerts_Table => Alerts_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }





        // Wellness on demand
        public async Task AddWellness(Wellness_Table wellness)
        {
            // Upsert keyed by AppointmentId, so repeated wellness saves for an appointment
            // overwrite a single row.
            IEnumerable<Wellness_Table> wellnessData = await this.wellnessTable
                .Where(Wellness_Table => Wellness_Table.AppointmentId == "" + wellness.AppointmentId)
                .ToEnumerableAsync();

            if (!wellnessData.Any())
            {
                await this.wellnessTable.InsertAsync(wellness);
            }
            else
            {
                wellness.Id = wellnessData.ToList()[0].Id;
                await this.wellnessTable.UpdateAsync(wellness);
            }
        }

        /// <summary>
        /// Returns the wellness rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Wellness_Table>> GetWellness(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Wellness_Table>(await this.wellnessTable
                     .Where(Wellness_Table => Wellness_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        // Pain Table
        public async Task AddPain(Pain_Table pain)
        {
            // Upsert keyed by AppointmentId on pain_Table, keeping one row per appointment.
            IEnumerable<Pain_Table> painData = await this.pain_Table
                .Where(Pain_Table => Pain_Table.AppointmentId == "" + pain.AppointmentId)
                .ToEnumerableAsync();

            if (!painData.Any())
            {
                await this.pain_Table.InsertAsync(pain);
            }
            else
            {
                pain.Id = painData.ToList()[0].Id;
                await this.pain_Table.UpdateAsync(pain);
            }
        }

        /// <summary>
        /// Returns the pain rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Pain_Table>> GetPain(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Pain_Table>(await this.pain_Table
                     .Where(Pain_Table => Pain_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //Wellness Activity Table
        public async Task AddWellnessActivity(Wellness_Activity_Table activity)
        {
            // Upsert keyed by AppointmentId on activityTable, keeping one activity row per
            // appointment.
            IEnumerable<Wellness_Activity_Table> wellness = await this.activityTable
                .Where(Wellness_Activity_Table => Wellness_Activity_Table.AppointmentId == "" + activity.AppointmentId)
                .ToEnumerableAsync();

            if (!wellness.Any())
            {
                await this.activityTable.InsertAsync(activity);
            }
            else
            {
                activity.Id = wellness.ToList()[0].Id;
                await this.activityTable.UpdateAsync(activity);
            }
        }

        /// <summary>
        /// Returns the activity rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Wellness_Activity_Table>> GetWellnessActivity(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Wellness_Activity_Table>(await this.activityTable
                     .Where(Wellness_Activity_Table => Wellness_Activity_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }



        //Other Details Table
        public async Task AddMilesExpenses(OtherComments_Table milesTable)
        {
            // Unlike the other Add methods, the lookup and the write sit inside try, and both
            // catch blocks discard the exception. The returned task therefore completes normally
            // whether or not the row was saved, and the caller cannot tell a failed save from a
            // successful one.
            try
            {
                IEnumerable<OtherComments_Table> meals = await this.otherComments_Table
                .Where(OtherComments_Table => OtherComments_Table.AppointmentId == "" + milesTable.AppointmentId)
                .ToEnumerableAsync();

                // Same upsert as elsewhere: insert when the appointment has no row, otherwise copy
                // the first row's Id onto the item and update it.
                if (!meals.Any())
                {
                    await this.otherComments_Table.InsertAsync(milesTable);
                }
                else
                {
                    milesTable.Id = meals.ToList()[0].Id;
                    await this.otherComments_Table.UpdateAsync(milesTable);
                }
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }





        /// <summary>
        /// Reads otherComments_Table rows whose AppointmentId matches as text; null on exception.
        /// </summary>
        public async Task<ObservableCollection<OtherComments_Table>> GetMilesExpenses(string aptId)
        {
            try
            {
                var data = new ObservableCollection<OtherComments_Table>(await this.otherComments_Table
                     .Where(Vitals_Table => Vitals_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }




        // Save Client/Facility signature

        public async Task AddSignature(Signature_Table signData)
        {
            // Keyed on the AppointmentID property of this entity, so each appointment keeps one
            // signature row and a new signature replaces the old one.
            IEnumerable<Signature_Table> signature = await this.signature_Table
                .Where(Signature_Table => Signature_Table.AppointmentID == "" + signData.AppointmentID)
                .ToEnumerableAsync();

            if (!signature.Any())
            {
                await this.signature_Table.InsertAsync(signData);
            }
            else
            {
                signData.Id = signature.ToList()[0].Id;
                await this.signature_Table.UpdateAsync(signData);
            }
        }

        /// <summary>
        /// Returns the signature rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Signature_Table>> GetSignatureData(string aptId)
        {
            try
            {
                var data = new ObservableCollection<Signature_Table>(await this.signature_Table
                     .Where(Signature_Table => Signature_Table.AppointmentID == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }



        //-Clockout-(save data)
        public async Task AddClockOutData(ClockOut_Table signData)
        {
            // One clock-out row per AppointmentId; a repeated clock-out save replaces the stored
            // row.
            IEnumerable<ClockOut_Table> clockData = await this.clockoutTable
                .Where(ClockOut_Table => ClockOut_Table.AppointmentId == "" + signData.AppointmentId)
                .ToEnumerableAsync();

            if (!clockData.Any())
            {
                await this.clockoutTable.InsertAsync(signData);
            }
            else
            {
                signData.Id = clockData.ToList()[0].Id;
                await this.clockoutTable.UpdateAsync(signData);
            }

        }

        /// <summary>
        /// Returns the clock-out rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<ClockOut_Table>> GetClockOutData(string aptId)
        {
            try
            {
                var data = new ObservableCollection<ClockOut_Table>(await this.clockoutTable
                     .Where(ClockOut_Table => ClockOut_Table.AppointmentId == "" + aptId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        #endregion



        #region FACILITY
        //save facility clients for offline availability 
        //--First entry -- Clients ----> AppointmentInfo_Fac_Clients
        public async Task AddFacilityClients(AppointmentInfo_Fac_Clients clientData)
        {
            // Facility clients are upserted by AppointmentId, while GetClientsList reads them back
            // by FacilityShiftId, so the FacilityShiftId stored on each row decides which shift
            // list it appears in.
            IEnumerable<AppointmentInfo_Fac_Clients> appointment = await this.facClientTable
                .Where(AppointmentInfo_Fac_Clients => AppointmentInfo_Fac_Clients.AppointmentId == "" + clientData.AppointmentId)
                .ToEnumerableAsync();

            if (!appointment.Any())
            {
                await this.facClientTable.InsertAsync(clientData);
            }
            else
            {
                clientData.Id = appointment.ToList()[0].Id;
                await this.facClientTable.UpdateAsync(clientData);
            }

        }

        /// <summary>
        /// Exact text match on FacilityShiftId; returns every client row for that shift, empty when
        /// none match and null when the query throws.
        /// </summary>
        public async Task<ObservableCollection<AppointmentInfo_Fac_Clients>> GetClientsList(string facShiftId)
        {
            try
            {
                var data = new ObservableCollection<AppointmentInfo_Fac_Clients>(await this.facClientTable
                     .Where(AppointmentInfo_Fac_Clients => AppointmentInfo_Fac_Clients.FacilityShiftId == "" + facShiftId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;

        }


        //Check In Task------->Checkin Table
        public async Task AddFacilityCheckedIn(CheckedIn checkedIn)
        {
            // Matches on FacShiftId rather than AppointmentId, so a shift can already have several
            // check-in rows, one per stored appointment.
            IEnumerable<CheckedIn> appointment = await this.checkinTable
                .Where(CheckedIn => CheckedIn.FacShiftId == "" + checkedIn.FacShiftId)
                .ToEnumerableAsync();

            if (!appointment.Any())
            {
                await this.checkinTable.InsertAsync(checkedIn);
            }
            else
            {
                // Each matching row is updated with the same incoming object: before each update
                // the object takes that row's Id and AppointmentId, so every row keeps its own
                // identity and appointment while receiving the other fields. Example: rows A
                // (appointment 5) and B (appointment 6) for one shift give two updates, the first
                // as A with appointment 5 and the second as B with appointment 6. Afterwards the
                // caller's object holds B's Id and AppointmentId.
                foreach (var item in appointment)
                {
                    checkedIn.Id = item.Id;
                    checkedIn.AppointmentId = item.AppointmentId;
                    await checkinTable.UpdateAsync(checkedIn);
                }

            }
        }

        /// <summary>
        /// Returns every check-in row whose FacShiftId matches, which includes rows written by
        /// AddCheckedIn when their FacShiftId is set; null on exception.
        /// </summary>
        public async Task<ObservableCollection<CheckedIn>> GetFacilityCheckedInData(string facShiftId)
        {
            try
            {
                var data = new ObservableCollection<CheckedIn>(await this.checkinTable
                     .Where(CheckedIn => CheckedIn.FacShiftId == "" + facShiftId)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //Alerts-Emergency Contacts
        public async Task AddAlertsEmergencyContacts(Alerts_EmergencyContacts contact)
        {
            // Upsert by AppointmentID with the update branch first; the effect is the same as in
            // the insert-first methods, one contact row per appointment.
            IEnumerable<Alerts_EmergencyContacts> tasklist = await this.emergencyContactTable
                .Where(Alerts_EmergencyContacts => Alerts_EmergencyContacts.AppointmentID == "" + contact.AppointmentID)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                contact.Id = tasklist.ToList()[0].Id;
                await this.emergencyContactTable.UpdateAsync(contact);
            }
            else
            {
                await this.emergencyContactTable.InsertAsync(contact);
            }
        }

        /// <summary>
        /// Returns the emergency contact rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Alerts_EmergencyContacts>> GetEmergencyContactsOffline(string aptID)
        {
            try
            {
                var data = new ObservableCollection<Alerts_EmergencyContacts>(await this.emergencyContactTable
                     .Where(Alerts_EmergencyContacts => Alerts_EmergencyContacts.AppointmentID == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }




        //Alerts-Medical Contacts
        public async Task AddAlertsMedicalContacts(Alerts_MedicalContacts contact)
        {
            // Upsert by AppointmentID on medicalContactTable, keeping one row per appointment.
            IEnumerable<Alerts_MedicalContacts> tasklist = await this.medicalContactTable
                .Where(AddAlertsMedicalContacts => AddAlertsMedicalContacts.AppointmentID == "" + contact.AppointmentID)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                contact.Id = tasklist.ToList()[0].Id;
                await this.medicalContactTable.UpdateAsync(contact);
            }
            else
            {
                await this.medicalContactTable.InsertAsync(contact);
            }
        }

        /// <summary>
        /// Returns the medical contact rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Alerts_MedicalContacts>> GetMedicalContactsOffline(string aptID)
        {
            try
            {
                var data = new ObservableCollection<Alerts_MedicalContacts>(await this.medicalContactTable
                     .Where(Alerts_MedicalContacts => Alerts_MedicalContacts.AppointmentID == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }




        //FEEDING RECORDS
        public async Task Add_Clients_FeedingRecords(FeedingRecords_Table feedData)
        {
            // Upsert by AppointmentId, so each appointment keeps one feeding record row that later
            // saves replace.
            IEnumerable<FeedingRecords_Table> tasklist = await this.feedingDataTable
                .Where(FeedingRecords_Table => FeedingRecords_Table.AppointmentId == "" + feedData.AppointmentId)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                feedData.Id = tasklist.ToList()[0].Id;
                await this.feedingDataTable.UpdateAsync(feedData);
            }
            else
            {
                await this.feedingDataTable.InsertAsync(feedData);
            }
        }

        /// <summary>
        /// Returns the feeding record rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<FeedingRecords_Table>> Get_Clients_FeedingRecords(string aptID)
        {

            try
            {
                var data = new ObservableCollection<FeedingRecords_Table>(await this.feedingDataTable
                     .Where(FeedingRecords_Table => FeedingRecords_Table.AppointmentId == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        //Notes
        public async Task Add_Fac_Notes(Fac_Client_Notes_Table fac_Notes)
        {
            // Upsert by AppointmentID, keeping one notes row per appointment.
            IEnumerable<Fac_Client_Notes_Table> tasklist = await this.fac_notes_Table
                .Where(Fac_Client_Notes_Table => Fac_Client_Notes_Table.AppointmentID == "" + fac_Notes.AppointmentID)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                fac_Notes.Id = tasklist.ToList()[0].Id;
                await this.fac_notes_Table.UpdateAsync(fac_Notes);
            }
            else
            {
                await this.fac_notes_Table.InsertAsync(fac_Notes);
            }
        }

        /// <summary>
        /// Returns the notes rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Fac_Client_Notes_Table>> Get_Clients_Fac_Notes(string aptID)
        {

            try
            {
                var data = new ObservableCollection<Fac_Client_Notes_Table>(await this.fac_notes_Table
                     .Where(Fac_Client_Notes_Table => Fac_Client_Notes_Table.AppointmentID == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //DailyActivityTask
        public async Task Add_Fac_Shift_DA(Fac_DailyActivities_Shift_Table fac_Shift_DA)
        {
            // Composite key of AppointmentId (compared as text) and DailyActivityId (compared
            // directly), so each daily activity of an appointment has its own row, and saving the
            // same pair again updates that row.
            IEnumerable<Fac_DailyActivities_Shift_Table> tasklist = await this.fac_DA_shift_Table
                .Where(Fac_DailyActivities_Shift_Table => Fac_DailyActivities_Shift_Table.AppointmentId == "" + fac_Shift_DA.AppointmentId
                && Fac_DailyActivities_Shift_Table.DailyActivityId == fac_Shift_DA.DailyActivityId)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                fac_Shift_DA.Id = tasklist.ToList()[0].Id;
                // On update, the stored DailyActivity value replaces whatever the incoming item
                // carried, so this field keeps the value written by the first save for that pair
                // while the other fields take the new values.
                fac_Shift_DA.DailyActivity = tasklist.ToList()[0].DailyActivity;
                await this.fac_DA_shift_Table.UpdateAsync(fac_Shift_DA);
            }
            else
            {
                await this.fac_DA_shift_Table.InsertAsync(fac_Shift_DA);
            }
        }

        /// <summary>
        /// Returns every activity row for the appointment, one per DailyActivityId when written
        /// through Add_Fac_Shift_DA; null on exception.
        /// </summary>
        public async Task<ObservableCollection<Fac_DailyActivities_Shift_Table>> Get_Fac_Shift_DA(string aptID)
        {
            try
            {
                var data = new ObservableCollection<Fac_DailyActivities_Shift_Table>(await this.fac_DA_shift_Table
                     .Where(Fac_DailyActivities_Shift_Table => Fac_DailyActivities_Shift_Table.AppointmentId == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        //Client Attendance
        public async Task Add_Fac_CL_Attendance(Fac_Client_Attendance_Table fac_CL_Attendance)
        {
            // Upsert by AppointmentId, keeping one attendance row per appointment.
            IEnumerable<Fac_Client_Attendance_Table> tasklist = await this.fac_CL_Attendance_Table
                .Where(Fac_Client_Attendance_Table => Fac_Client_Attendance_Table.AppointmentId == "" + fac_CL_Attendance.AppointmentId)
                .ToEnumerableAsync();

            if (tasklist.Any())
            {
                fac_CL_Attendance.Id = tasklist.ToList()[0].Id;
                await this.fac_CL_Attendance_Table.UpdateAsync(fac_CL_Attendance);
            }
            else
            {
                await this.fac_CL_Attendance_Table.InsertAsync(fac_CL_Attendance);
            }
        }

        /// <summary>
        /// Returns the attendance rows for the appointment, or null on exception.
        /// </summary>
        public async Task<ObservableCollection<Fac_Client_Attendance_Table>> Get_Fac_CL_Attendance(string aptID)
        {

            try
            {
                var data = new ObservableCollection<Fac_Client_Attendance_Table>(await this.fac_CL_Attendance_Table
                     .Where(Fac_Client_Attendance_Table => Fac_Client_Attendance_Table.AppointmentId == "" + aptID)
                     .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        #endregion

        #region Notification
        //save notification for offline availability
        public void InsertNotification(NotificationTable item)
        {
            // A null Id marks a notification that has not been stored yet, so it is inserted; any
            // other Id is treated as an existing row and updated in place.
            if (item.Id == null)
            {
                this.notificationTable.InsertAsync(item);
            }
            else
            {
                this.notificationTable.UpdateAsync(item);
            }
        }

        //Getting unread Notification
        public async Task<ObservableCollection<NotificationTable>> GetNotificationAsync()
        {
            try
            {

                // Only rows whose FlagRead equals the exact text UnRead are returned; any other
                // value, including a different casing, is left out. Null means the query threw.
                var data = new ObservableCollection<NotificationTable>(await this.notificationTable
                    .Where(NotificationTable => NotificationTable.FlagRead == "UnRead")
                    .ToEnumerableAsync());
                return data;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //delete all the item at a time
        public async Task DeleteAllNotifications(NotificationTable item)
        {
            // Deletes only the one row passed in, which is identified by its Id.
            await this.notificationTable.DeleteAsync(item);
        }
        public async Task DeleteAllNotifications()
        {
            // The Id != null filter selects every stored notification row; the rows are then
            // deleted one at a time, each delete awaited before the next.
            IEnumerable<NotificationTable> items = await this.notificationTable
           .Where(NotificationTable => NotificationTable.Id != null)
           .ToEnumerableAsync();

            foreach (NotificationTable item in items)
            {
                await this.notificationTable.DeleteAsync(item);
            }
        }

        public async Task DeleteSingleNotifications(string delID)
        {
            // Precondition: a row with that Id must exist. The first match is deleted, and when
            // there is none, indexing the empty list throws ArgumentOutOfRangeException to the
            // caller.
            IEnumerable<NotificationTable> item = await this.notificationTable
           .Where(NotificationTable => NotificationTable.Id == "" + delID)
           .ToEnumerableAsync();

            await this.notificationTable.DeleteAsync(item.ToList()[0]);
        }



        #endregion Notification
    }
}
