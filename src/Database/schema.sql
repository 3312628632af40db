-- Applied at every start; each statement leaves existing tables and rows as they are.
CREATE TABLE IF NOT EXISTS users (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    UserName TEXT NOT NULL UNIQUE,
    Pass TEXT NOT NULL,
    Nik TEXT NOT NULL DEFAULT '',
    IsActive INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS satusehat_credential (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationId TEXT,
    ClientId TEXT,
    ClientSecret TEXT,
    Environment TEXT,
    AuthUrl TEXT,
    BaseUrl TEXT,
    IsActive INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS satusehat_log (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Module TEXT NOT NULL,
    CaseId TEXT NOT NULL,
    Kategori TEXT,
    SatuSehatId TEXT,
    IsSuccess INTEGER NOT NULL,
    Message TEXT,
    CreateBy TEXT,
    CreateDate TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS ruangan (
    ActivityClass TEXT PRIMARY KEY,
    Name TEXT NOT NULL,
    LocationSatuSehatId TEXT
);

-- Kategori: RJ outpatient, RI inpatient, IGD emergency. VisitDate is an ISO date-time.
CREATE TABLE IF NOT EXISTS kunjungan (
    CaseId TEXT PRIMARY KEY,
    PatientNik TEXT,
    PatientName TEXT NOT NULL,
    ActivityClass TEXT NOT NULL,
    Kategori TEXT NOT NULL,
    VisitDate TEXT NOT NULL,
    EncounterSatuSehatId TEXT
);

-- ModuleType: RPS current illness, RPD past illness, RPK family history. Code is ICD-10.
CREATE TABLE IF NOT EXISTS riwayat_penyakit (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseId TEXT NOT NULL,
    ModuleType TEXT NOT NULL,
    Code TEXT NOT NULL,
    Display TEXT NOT NULL
);

-- Examination records, Module being the screen's key. Alergi: '00' none, else the allergy code.
-- The coded item (CodeSystem, Code, Display) is what the resource of its screen carries.
CREATE TABLE IF NOT EXISTS erm_pemeriksaan (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseId TEXT NOT NULL,
    Module TEXT NOT NULL,
    CreatedDate TEXT NOT NULL,
    Alergi TEXT,
    AlergiMakan TEXT,
    AlergiUdara TEXT,
    AlergiObat TEXT,
    TindakLanjut TEXT,
    DiagnosaPrimer TEXT,
    KeluhanUtama TEXT,
    CodeSystem TEXT,
    Code TEXT,
    Display TEXT
);

-- The drugs of a visit. KfaCode is the drug's KFA code; DispenseType its supply type
-- (FF first fill, RF refill, EM emergency).
CREATE TABLE IF NOT EXISTS obat (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseId TEXT NOT NULL,
    KfaCode TEXT NOT NULL,
    Name TEXT NOT NULL,
    Quantity INTEGER NOT NULL,
    Dosage TEXT,
    DispenseType TEXT NOT NULL DEFAULT 'FF',
    MedicationSatuSehatId TEXT,
    MedicationRequestSatuSehatId TEXT
);
