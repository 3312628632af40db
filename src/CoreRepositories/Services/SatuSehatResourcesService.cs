/*
 * Registers rooms, visits and pharmacy records with SatuSehat, and each send runs inside
 * SatuSehatClient.Send so it is logged under its module key. Sends store the ids SatuSehat returns
 * on the local rows, and later sends read them back. The room's Location id feeds its visits'
 * Encounter, the Encounter id feeds every drug resource, the Medication id feeds request,
 * statement and dispense, and the MedicationRequest id feeds dispense. The references are complete
 * only when the sends run in that order; otherwise they are built with empty ids.
 */
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    public class SatuSehatResourcesService : ISatuSehatResourcesService
    {
        private readonly DbConnectionFactory db;
        /// <summary>
        /// Every public method here returns this client's Send, so each call writes one log row.
        /// </summary>
        private readonly SatuSehatClient client;

        public SatuSehatResourcesService(DbConnectionFactory db, SatuSehatClient client)
        {
            this.db = db;
            this.client = client;
        }

        /// <summary>
        /// Registers the room as a Location and keeps its id on the room.
        /// </summary>
        public Task<bool> SendRoomLocation(string activityClass, string createBy) => client.Send("location", activityClass, null, createBy, async () =>
        {
            using var conn = db.Create();
            // A room missing from ruangan fails the send after sign-in but before any resource is
            // posted.
            var name = await conn.QueryFirstOrDefaultAsync<string>("SELECT Name FROM ruangan WHERE ActivityClass = @activityClass", new { activityClass })
                ?? throw new ArgumentException($"Ruangan {activityClass} tidak ditemukan");
            // The identifier value is the room's ActivityClass under the organization's location
            // system, so a room keeps the same identifier on every send.
            var id = await client.Create(new
            {
                resourceType = "Location",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/location/{client.OrganizationId}", value = activityClass } },
                status = "active",
                name,
                mode = "instance",
                managingOrganization = new { reference = $"Organization/{client.OrganizationId}" }
            });
            await conn.ExecuteAsync("UPDATE ruangan SET LocationSatuSehatId = @id WHERE ActivityClass = @activityClass", new { id, activityClass });
            return id;
        });

        /// <summary>
        /// Maps kategori to the HL7 v3 ActCode encounter class. The lookup is case-sensitive, so rj
        /// is rejected.
        /// </summary>
        private static readonly Dictionary<string, string> EncounterClass = new() { ["RJ"] = "AMB", ["RI"] = "IMP", ["IGD"] = "EMER" };

        /// <summary>
        /// Registers the visit as an Encounter in its room's Location and keeps its id on the visit.
        /// </summary>
        public Task<bool> SendEncounterToSatuSehat(string caseId, string patientNik, string nakesNik, string kategori, string createBy) => client.Send("encounter", caseId, kategori, createBy, async () =>
        {
            using var conn = db.Create();
            // Because of the LEFT JOIN, a visit whose room is missing or not yet sent still
            // reaches the create call, with an empty room name and Location id.
            var visit = await conn.QueryFirstOrDefaultAsync(
                "SELECT k.VisitDate, r.Name, r.LocationSatuSehatId FROM kunjungan k LEFT JOIN ruangan r ON r.ActivityClass = k.ActivityClass WHERE k.CaseId = @caseId", new { caseId })
                ?? throw new ArgumentException($"Kunjungan {caseId} tidak ditemukan");
            // An unknown kategori fails after the visit query but before the patient and
            // practitioner lookups.
            if (!EncounterClass.TryGetValue(kategori, out var encounterClass))
            {
                throw new ArgumentException($"Kategori {kategori} tidak dikenal");
            }
            var patientId = await client.PatientId(patientNik);
            var practitionerId = await client.PractitionerId(nakesNik);
            // @class is the C# escape for a keyword, and System.Text.Json writes the property as
            // class.
            var id = await client.Create(new
            {
                resourceType = "Encounter",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/encounter/{client.OrganizationId}", value = caseId } },
                status = "arrived",
                @class = new { system = "http://terminology.hl7.org/CodeSystem/v3-ActCode", code = encounterClass },
                subject = new { reference = $"Patient/{patientId}" },
                participant = new[] { new { individual = new { reference = $"Practitioner/{practitionerId}" } } },
                period = new { start = (string)visit.VisitDate },
                location = new[] { new { location = new { reference = $"Location/{visit.LocationSatuSehatId}", display = (string?)visit.Name } } },
                serviceProvider = new { reference = $"Organization/{client.OrganizationId}" }
            });
            // The stored id is what GetListKunjungan shows and what the pharmacy sends read
            // through their join.
            await conn.ExecuteAsync("UPDATE kunjungan SET EncounterSatuSehatId = @id WHERE CaseId = @caseId", new { id, caseId });
            return id;
        });

        /// <summary>
        /// One pharmacy send under module: builds a resource for each drug of the case (with the
        /// patient and practitioner references when their NIKs are given), creates it and, where
        /// idColumn names one, keeps its id on the drug row.
        /// </summary>
        private Task<bool> SendDrugs(string module, string caseId, string createBy, string? patientNik, string? nakesNik, string? idColumn, Func<dynamic, object?, object?, object> build) =>
            client.Send(module, caseId, null, createBy, async () =>
            {
                using var conn = db.Create();
                // The inner join drops drugs whose case has no visit row and puts the visit's
                // Encounter id and date on each drug.
                var drugs = (await conn.QueryAsync("SELECT o.*, k.EncounterSatuSehatId, k.VisitDate FROM obat o JOIN kunjungan k ON k.CaseId = o.CaseId WHERE o.CaseId = @caseId ORDER BY o.Id", new { caseId })).ToList();
                if (drugs.Count == 0)
                {
                    throw new ArgumentException($"Obat {caseId} tidak ditemukan");
                }
                // A null NIK skips its lookup and leaves the reference null, as SendPharmacyDrug
                // does; an empty NIK is still looked up.
                object? patient = patientNik == null ? null : new { reference = $"Patient/{await client.PatientId(patientNik)}" };
                object? practitioner = nakesNik == null ? null : new { reference = $"Practitioner/{await client.PractitionerId(nakesNik)}" };
                var ids = new List<string>();
                // All the drugs go in one logged send, and two drugs log 'a,b'. If the second drug
                // fails, the first drug's id is already stored on its row.
                foreach (var drug in drugs)
                {
                    var id = await client.Create(build(drug, patient, practitioner));
                    if (idColumn != null)
                    {
                        // idColumn is written into the SQL text rather than bound, so it must name
                        // a column of obat.
                        await conn.ExecuteAsync($"UPDATE obat SET {idColumn} = @id WHERE Id = @drugId", new { id, drugId = (long)drug.Id });
                    }
                    ids.Add(id);
                }
                return string.Join(",", ids);
            });

        /// <summary>
        /// Reads the Medication id that SendPharmacyDrug stored on the drug row.
        /// </summary>
        private static object MedicationReference(dynamic drug) => new { reference = $"Medication/{drug.MedicationSatuSehatId}", display = (string)drug.Name };

        /// <summary>
        /// No NIKs are passed, so nothing is looked up. The identifier value is the case id and
        /// drug id, so case C1 with drug 7 gives C1-7, and the KFA code and name come from the drug
        /// row.
        /// </summary>
        public Task<bool> SendPharmacyDrug(string caseId, string createBy) =>
            SendDrugs("drug", caseId, createBy, null, null, "MedicationSatuSehatId", (drug, _, _) => new
            {
                resourceType = "Medication",
                identifier = new[] { new { system = $"http://sys-ids.kemkes.go.id/medication/{client.OrganizationId}", value = $"{caseId}-{drug.Id}" } },
                code = new { coding = new[] { new { system = "http://sys-ids.kemkes.go.id/kfa", code = (string)drug.KfaCode, display = (string)drug.Name } } },
                status = "active",
                manufacturer = new { reference = $"Organization/{client.OrganizationId}" }
            });

        /// <summary>
        /// The MedicationRequest has status completed, intent order and quantity from the drug row.
        /// Its id goes to MedicationRequestSatuSehatId, which SendPharmacyDrugDispense uses as
        /// authorizingPrescription.
        /// </summary>
        public Task<bool> SendPharmacyDrugRequest(string caseId, string createBy, string patientNik, string nakesNik) =>
            SendDrugs("drugrequest", caseId, createBy, patientNik, nakesNik, "MedicationRequestSatuSehatId", (drug, patient, practitioner) => new
            {
                resourceType = "MedicationRequest",
                status = "completed",
                intent = "order",
                medicationReference = MedicationReference(drug),
                subject = patient,
                encounter = new { reference = $"Encounter/{drug.EncounterSatuSehatId}" },
                authoredOn = (string)drug.VisitDate,
                requester = practitioner,
                dosageInstruction = new[] { new { text = (string?)drug.Dosage } },
                dispenseRequest = new { quantity = new { value = (long)drug.Quantity } }
            });

        /// <summary>
        /// Stores no id. It uses the visit's Encounter as context and the practitioner as
        /// informationSource.
        /// </summary>
        public Task<bool> SendPharmacyDrugStatement(string caseId, string createBy, string patientNik, string nakesNik) =>
            SendDrugs("drugstatement", caseId, createBy, patientNik, nakesNik, null, (drug, patient, practitioner) => new
            {
                resourceType = "MedicationStatement",
                status = "completed",
                medicationReference = MedicationReference(drug),
                subject = patient,
                context = new { reference = $"Encounter/{drug.EncounterSatuSehatId}" },
                effectiveDateTime = (string)drug.VisitDate,
                informationSource = practitioner,
                dosage = new[] { new { text = (string?)drug.Dosage } }
            });

        /// <summary>
        /// A MedicationDispense for each drug, of the supply type type (FF first fill, RF refill, ...).
        /// </summary>
        public Task<bool> SendPharmacyDrugDispense(string caseId, string createBy, string patientNik, string nakesNik, string type) =>
            SendDrugs("drugdispense", caseId, createBy, patientNik, nakesNik, null, (drug, patient, practitioner) => new
            {
                resourceType = "MedicationDispense",
                status = "completed",
                type = new { coding = new[] { new { system = "http://terminology.hl7.org/CodeSystem/v3-ActPharmacySupplyType", code = type } } },
                medicationReference = MedicationReference(drug),
                subject = patient,
                context = new { reference = $"Encounter/{drug.EncounterSatuSehatId}" },
                performer = new[] { new { actor = practitioner } },
                authorizingPrescription = new[] { new { reference = $"MedicationRequest/{drug.MedicationRequestSatuSehatId}" } },
                quantity = new { value = (long)drug.Quantity }
            });
    }
}
