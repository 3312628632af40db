/*
 * Serves the log, room and pharmacy-case lists and sends disease history and examination records
 * to SatuSehat, each send inside SatuSehatClient.Send so that one log row is written per call.
 * History sends create one Condition per row. Examination sends go through SendErm, which resolves
 * the patient and practitioner once, reads the coded items under the screen's key and hands
 * everything to a builder that returns the resources to create. The Encounter id for both kinds
 * comes from the caller, not from the visit row.
 */
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class SatuSehatService : ISatuSehatService
    {
        private readonly DbConnectionFactory db;
        /// <summary>
        /// Its Send wraps every send here, and its OrganizationId fills the identifier systems and
        /// organization references.
        /// </summary>
        private readonly SatuSehatClient client;

        public SatuSehatService(DbConnectionFactory db, SatuSehatClient client)
        {
            this.db = db;
            this.client = client;
        }

        public async Task<List<SatuSehatLog>> GetListSatuSehatLog()
        {
            using var conn = db.Create();
            // CreateDate is stored as yyyy-MM-dd HH:mm:ss text, so the descending sort puts the
            // newest first, and Id DESC orders rows within the same second.
            return (await conn.QueryAsync<SatuSehatLog>("SELECT * FROM satusehat_log ORDER BY CreateDate DESC, Id DESC")).ToList();
        }

        public async Task<List<dynamic>> GetListRuangan()
        {
            using var conn = db.Create();
            // LocationSatuSehatId is null until SendRoomLocation stores one.
            return (await conn.QueryAsync("SELECT ActivityClass, Name, LocationSatuSehatId FROM ruangan ORDER BY ActivityClass")).ToList();
        }

        /// <summary>
        /// The visits with drugs, each with its state for the pharmacy screen's key module.
        /// </summary>
        public async Task<List<dynamic>> GetListCasesModuleDrug(string dateRange, string status, string kategori, string module)
        {
            using var conn = db.Create();
            // The inner join keeps only visits that have drugs, and GROUP BY gives one row per
            // visit, so three drug rows make JumlahObat 3. DispenseType is the greatest value
            // among those drugs in SQLite's ordering, and module is the log key, so the status
            // follows that pharmacy send.
            return (await conn.QueryAsync(
                $"SELECT k.CaseId, k.PatientNik, k.PatientName, k.Kategori, k.VisitDate, k.EncounterSatuSehatId, count(o.Id) AS JumlahObat, max(o.DispenseType) AS DispenseType, {ListFilter.Status} FROM kunjungan k JOIN obat o ON o.CaseId = k.CaseId WHERE {ListFilter.Where} GROUP BY k.CaseId ORDER BY k.VisitDate, k.CaseId",
                ListFilter.Params(module, dateRange, status, kategori))).ToList();
        }

        /// <summary>
        /// A Condition for each history row of the case of moduleType (empty: every row), in the
        /// visit's Encounter. index is the row's place in its batch, kept in the log message.
        /// </summary>
        public Task<bool> SendRiwayatPenyakitToSatuSehat(string caseId, string patientNik, string nakesNik, string encounterSatuSehatId, string kategori, string moduleType, string createBy, int index) => client.Send("riwayatpenyakit", caseId, kategori, createBy, async () =>
        {
            // Every moduleType logs under the key riwayatpenyakit, which GetListRiwayatPenyakit
            // also reads, so a case counts as sent after a successful send of any type.
            using var conn = db.Create();
            // An empty moduleType passes the OR test and selects every row of the case.
            var rows = (await conn.QueryAsync("SELECT Code, Display FROM riwayat_penyakit WHERE CaseId = @caseId AND (@moduleType = '' OR ModuleType = @moduleType) ORDER BY Id", new { caseId, moduleType })).ToList();
            if (rows.Count == 0)
            {
                throw new ArgumentException($"Riwayat penyakit {caseId} tidak ditemukan");
            }
            // Both lookups run once for all the rows, and a NIK unknown to SatuSehat fails the
            // whole send before any Condition is created.
            var patientId = await client.PatientId(patientNik);
            var practitionerId = await client.PractitionerId(nakesNik);
            var ids = new List<string>();
            foreach (var row in rows)
            {
                // Code and Display go out as an ICD-10 coding, and the clinical status active and
                // category problem-list-item are the same for every row.
                ids.Add(await client.Create(new
                {
                    resourceType = "Condition",
                    clinicalStatus = Coding("http://terminology.hl7.org/CodeSystem/condition-clinical", "active", "Active"),
                    category = new[] { Coding("http://terminology.hl7.org/CodeSystem/condition-category", "problem-list-item", "Problem List Item") },
                    code = Coding("http://hl7.org/fhir/sid/icd-10", (string)row.Code, (string)row.Display),
                    subject = new { reference = $"Patient/{patientId}" },
                    encounter = new { reference = $"Encounter/{encounterSatuSehatId}" },
                    recorder = new { reference = $"Practitioner/{practitionerId}" }
                }));
            }
            // Two rows log 'id1,id2' as the SatuSehat id, and for index 3 the success message
            // reads 'Berhasil (urutan 3)'.
            return string.Join(",", ids);
        }, $"Berhasil (urutan {index})");

        /// <summary>
        /// Builds a CodeableConcept with a single coding; SendErm wraps every examination item with
        /// it.
        /// </summary>
        private static object Coding(string system, string code, string display) => new { coding = new[] { new { system, code, display } } };

        /// <summary>The references of one examination send, and the case's coded items under its key.</summary>
        private sealed record Erm(object Patient, object Practitioner, object Encounter, List<object> Items);

        /// <summary>
        /// One examination send under the screen's key: creates each resource build makes (at
        /// least one) and logs their ids.
        /// </summary>
        private Task<bool> SendErm(string key, string caseId, string patientNik, string nakesNik, string encounterId, string createBy, string kategori, Func<Erm, IEnumerable<object>> build) =>
            client.Send(key, caseId, kategori, createBy, async () =>
            {
                using var conn = db.Create();
                // Dapper maps the three columns onto the tuple by position and rows with a null
                // Code are left out. The items are read for every key, even when build ignores
                // them.
                var items = (await conn.QueryAsync<(string System, string Code, string Display)>(
                    "SELECT CodeSystem, Code, Display FROM erm_pemeriksaan WHERE CaseId = @caseId AND Module = @key AND Code IS NOT NULL ORDER BY Id", new { caseId, key }))
                    .Select(i => Coding(i.System, i.Code, i.Display)).ToList();
                // The patient and practitioner lookups run for every examination send before build
                // does. encounterId is only wrapped into a reference and is not checked.
                var erm = new Erm(
                    new { reference = $"Patient/{await client.PatientId(patientNik)}" },
                    new { reference = $"Practitioner/{await client.PractitionerId(nakesNik)}" },
                    new { reference = $"Encounter/{encounterId}" },
                    items);
                var ids = new List<string>();
                // build's sequence is enumerated here, so the lazy Select builders create one
                // resource per item as the loop goes, and a failure partway stops the loop.
                foreach (var resource in build(erm))
                {
                    ids.Add(await client.Create(resource));
                }
                // A build that yields nothing, such as no coded items or all three allergies
                // blank, fails the send with the kosong message.
                return ids.Count > 0 ? string.Join(",", ids) : throw new ArgumentException($"Data {key} {caseId} kosong");
            });

        public Task<bool> SendQuestionareSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, bool alergi, string createBy, string kategori) =>
            SendErm("questionnaire", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => [new
            {
                // Always yields one resource, so this send never reaches the empty-build failure.
                // The patient is both subject and source.
                resourceType = "QuestionnaireResponse",
                status = "completed",
                subject = e.Patient,
                encounter = e.Encounter,
                author = e.Practitioner,
                source = e.Patient,
                item = new[] { new { linkId = "alergi", text = "Apakah pasien memiliki riwayat alergi?", answer = new[] { new { valueBoolean = alergi } } } }
            }]);

        public Task<bool> SendCareplanSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string tindakLanjut, string createdDate, string createBy, string kategori) =>
            SendErm("careplan", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => [new
            {
                // One CarePlan whose description is tindakLanjut and whose created date is the
                // caller's createdDate.
                resourceType = "CarePlan",
                status = "active",
                intent = "plan",
                title = "Rencana Tindak Lanjut",
                description = tindakLanjut,
                subject = e.Patient,
                encounter = e.Encounter,
                created = createdDate,
                author = e.Practitioner
            }]);

        /// <summary>
        /// An AllergyIntolerance for each filled allergy: food, environment, medication.
        /// </summary>
        public Task<bool> SendAlergyIntoleranceSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string alergi, string createdDate, string createBy, string kategori, string alergiMakan, string alergiUdara, string alergiObat) =>
            SendErm("alergyintolerance", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e =>
                new[] { ("food", alergiMakan), ("environment", alergiUdara), ("medication", alergiObat) }
                    .Where(a => !string.IsNullOrWhiteSpace(a.Item2))
                    .Select(a => new
                    {
                        resourceType = "AllergyIntolerance",
                        identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/allergy/{client.OrganizationId}", value = $"{caseId}-{alergi}-{a.Item1}" } },
                        clinicalStatus = Coding("http://terminology.hl7.org/CodeSystem/allergyintolerance-clinical", "active", "Active"),
                        category = new[] { a.Item1 },
                        code = new { text = a.Item2 },
                        patient = e.Patient,
                        encounter = e.Encounter,
                        recordedDate = createdDate,
                        recorder = e.Practitioner
                    }));

        public Task<bool> SendClinicalImpressionSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string diagnosaPrimer, string createdDate, string createBy, string kategori, string keluhanUtama) =>
            SendErm("clinicalimpression", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => [new
            {
                // keluhanUtama becomes the description and diagnosaPrimer the summary, both as
                // free text.
                resourceType = "ClinicalImpression",
                status = "completed",
                description = keluhanUtama,
                subject = e.Patient,
                encounter = e.Encounter,
                effectiveDateTime = createdDate,
                assessor = e.Practitioner,
                summary = diagnosaPrimer
            }]);

        // The eight coded screens: a resource for each coded item of the case under the screen's key.

        public Task<bool> SendResumeDietSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("resumediet", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "Composition",
                status = "final",
                type = code,
                title = "Resume Diet",
                subject = e.Patient,
                encounter = e.Encounter,
                date = createdDate,
                author = new[] { e.Practitioner },
                custodian = new { reference = $"Organization/{client.OrganizationId}" }
            }));

        /// <summary>
        /// Each coded item becomes the code of one Procedure, so two items give two Procedures in
        /// one logged send.
        /// </summary>
        public Task<bool> SendProcedureSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("procedure", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "Procedure",
                status = "completed",
                code,
                subject = e.Patient,
                encounter = e.Encounter,
                performedDateTime = createdDate,
                performer = new[] { new { actor = e.Practitioner } }
            }));

        /// <summary>
        /// Each item becomes the code of a ServiceRequest with intent original-order, authored on
        /// createdDate.
        /// </summary>
        public Task<bool> SendServiceRequestSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("servicerequest", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "ServiceRequest",
                status = "active",
                intent = "original-order",
                code,
                subject = e.Patient,
                encounter = e.Encounter,
                authoredOn = createdDate,
                requester = e.Practitioner
            }));

        /// <summary>
        /// Specimen carries no encounter reference. caseId and encounterId go into the identifier
        /// instead, so C1 and E9 give C1|E9, the same value for every item of the case.
        /// </summary>
        public Task<bool> SendSpecimenSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("specimen", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "Specimen",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/specimen/{client.OrganizationId}", value = $"{caseId}|{encounterId}" } },
                status = "available",
                type = code,
                subject = e.Patient,
                collection = new { collectedDateTime = createdDate, collector = e.Practitioner }
            }));

        /// <summary>
        /// One DiagnosticReport per item, with the practitioner as its only performer.
        /// </summary>
        public Task<bool> SendDiagnosticReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("diagnosticreport", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "DiagnosticReport",
                status = "final",
                code,
                subject = e.Patient,
                encounter = e.Encounter,
                effectiveDateTime = createdDate,
                performer = new[] { e.Practitioner }
            }));

        /// <summary>
        /// Uses the same identifier value as Specimen, caseId|encounterId. The item goes into the
        /// type list, and createdDate starts the period.
        /// </summary>
        public Task<bool> SendEpisodeOfCaresReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("episodeofcares", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "EpisodeOfCare",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/episode-of-care/{client.OrganizationId}", value = $"{caseId}|{encounterId}" } },
                status = "active",
                type = new[] { code },
                patient = e.Patient,
                managingOrganization = new { reference = $"Organization/{client.OrganizationId}" },
                period = new { start = createdDate },
                careManager = e.Practitioner
            }));

        /// <summary>
        /// The item goes into procedureCode and createdDate into started.
        /// </summary>
        public Task<bool> SendImagingStudyReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("imagingstudy", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "ImagingStudy",
                status = "available",
                procedureCode = new[] { code },
                subject = e.Patient,
                encounter = e.Encounter,
                started = createdDate,
                referrer = e.Practitioner
            }));

        /// <summary>
        /// The item becomes vaccineCode, and createdDate the occurrence.
        /// </summary>
        public Task<bool> SendImmunizationReportSatuSehat(string caseId, string patientNik, string nakesNik, string encounterId, string createdDate, string createBy, string kategori) =>
            SendErm("immunization", caseId, patientNik, nakesNik, encounterId, createBy, kategori, e => e.Items.Select(code => new
            {
                resourceType = "Immunization",
                status = "completed",
                vaccineCode = code,
                patient = e.Patient,
                encounter = e.Encounter,
                occurrenceDateTime = createdDate,
                performer = new[] { new { actor = e.Practitioner } }
            }));
    }
}
