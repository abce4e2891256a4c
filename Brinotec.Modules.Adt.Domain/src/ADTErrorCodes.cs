/// <summary>
/// Error codes 3001 to 3011 for failures involving room beds, patient admission and movements, and
/// ward names.
/// </summary>
public enum ADTErrorCodes {
    RoomBedIsOccupied = 3001,
    RoomBedNotFound = 3002,
    PatientIsCurrentlyAdmitted = 3003,
    PatientMovementNotFound = 3004,
    PCCDataEntryIsRequired = 3005,
    PatientIsDeceased = 3006,
    PatientHasTemporaryChartNumber = 3007,
    AdmissionDateTimeIsBeforePreviousDischarge = 3008,
    RoomBedAlreadyCreated = 3009,
    CancelMovementFailed = 3010,
    WardNameTaken = 3011
}
