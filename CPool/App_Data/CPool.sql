-- CPool's database for PostgreSQL: tables, lookup data, and one function for each stored
-- procedure that the code calls. The SQL Server stand-in (stubs/SqlServer) turns a call of
-- procedure P with @A, @B into SELECT * FROM p(a => .., b => ..): names are folded to lower case,
-- and a parameter keeps the name that arrives, less one "@". A function that returns a set gives
-- a result set; one that returns an integer gives the number of rows that it changed.

CREATE TABLE CodDestination ("CodeDestination" int PRIMARY KEY, "TeurDestination" text NOT NULL);
CREATE TABLE CodPickupLocation ("CodePickupLocation" int PRIMARY KEY, "TeurPickupLocation" text NOT NULL);
-- Status and explanation texts per trip action (1 offering, 2 applying); the status codes are
-- those of enmTripStatus.
CREATE TABLE CodStatus ("TripAction" int, "CodeStatus" int, "TeurStatus" text NOT NULL, PRIMARY KEY ("TripAction", "CodeStatus"));
CREATE TABLE CodExplanation ("TripAction" int, "CodeExplanation" int, "TeurExplanation" text NOT NULL, PRIMARY KEY ("TripAction", "CodeExplanation"));

CREATE TABLE Users (
    "User_Id" int PRIMARY KEY,
    "User_LastName" text,
    "User_FirstName" text,
    "User_CellPhoneNumber" text,
    "User_OfficePhoneNumber" text,
    "User_EMailAddress" text,
    "User_DefaultDestination" int,
    "User_DefaultTimeSpanFrom" text,
    "User_DefaultTimeSpanTill" text,
    "User_DefaultPlacesAvailable" int,
    "User_Password" text);

CREATE TABLE Trips (
    "Trip_Id" serial PRIMARY KEY,
    "Trip_UserId" int NOT NULL REFERENCES Users ON DELETE CASCADE,
    "Trip_Action" int NOT NULL,
    "Trip_Date" date NOT NULL,
    "Trip_CodeDestination" int,
    "Trip_TimeSpanFrom" text,
    "Trip_TimeSpanTill" text,
    "Trip_CodePickupLocation" int,
    "Trip_PlaceAvailable" int,
    "Trip_Comments" text,
    "Trip_MatchId" int NOT NULL DEFAULT -1,
    "Trip_CreationTime" timestamp NOT NULL DEFAULT now(),
    "Trip_Status" int NOT NULL DEFAULT 1);

INSERT INTO CodDestination VALUES (1, 'Tel Aviv'), (2, 'Jerusalem'), (3, 'Haifa'), (4, 'Beer Sheva');
INSERT INTO CodPickupLocation VALUES (1, 'Main gate'), (2, 'Parking lot'), (3, 'Train station');
INSERT INTO CodStatus VALUES
    (1, 1, 'Open'), (1, 2, 'Passenger joined'), (1, 3, 'Passenger asked to join'),
    (2, 1, 'Not active'), (2, 2, 'Joined by the driver'), (2, 3, 'Asked to join');
INSERT INTO CodExplanation VALUES
    (1, 1, 'Tick a matched apply to take the passenger'), (2, 1, 'Tick a matched offer to ask to join it');

-- A trip with its lookup texts, as EntityFactory.CreateTrips reads it.
CREATE VIEW TripDetails AS
    SELECT t.*, d."TeurDestination", p."TeurPickupLocation", s."TeurStatus"
    FROM Trips t
    LEFT JOIN CodDestination d ON d."CodeDestination" = t."Trip_CodeDestination"
    LEFT JOIN CodPickupLocation p ON p."CodePickupLocation" = t."Trip_CodePickupLocation"
    LEFT JOIN CodStatus s ON s."TripAction" = t."Trip_Action" AND s."CodeStatus" = t."Trip_Status";

-- "HH:MM" as minutes since midnight; null where the text is no such time.
CREATE FUNCTION ToMinutes(t text) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN t ~ '^\s*\d{1,2}:\d{2}\s*$'
        THEN split_part(trim(t), ':', 1)::int * 60 + split_part(trim(t), ':', 2)::int END $$;

-- CommonDal
CREATE FUNCTION GetCodDestination() RETURNS SETOF CodDestination LANGUAGE sql AS $$
    SELECT * FROM CodDestination ORDER BY "CodeDestination" $$;
CREATE FUNCTION GetPickupLocation() RETURNS SETOF CodPickupLocation LANGUAGE sql AS $$
    SELECT * FROM CodPickupLocation ORDER BY "CodePickupLocation" $$;
CREATE FUNCTION GetCodStatus("@tripaction" int) RETURNS SETOF CodStatus LANGUAGE sql AS $$
    SELECT * FROM CodStatus WHERE "TripAction" = $1 ORDER BY "CodeStatus" $$;
CREATE FUNCTION GetCodExplanation("@tripaction" int) RETURNS SETOF CodExplanation LANGUAGE sql AS $$
    SELECT * FROM CodExplanation WHERE "TripAction" = $1 ORDER BY "CodeExplanation" $$;

-- UsersDal
CREATE FUNCTION GetUsersDetails(UserId int) RETURNS SETOF Users LANGUAGE sql AS $$
    SELECT * FROM Users WHERE "User_Id" = UserId $$;
CREATE FUNCTION DeleteUserByID(UserId int) RETURNS int LANGUAGE sql AS $$
    WITH d AS (DELETE FROM Users WHERE "User_Id" = UserId RETURNING 1) SELECT count(*)::int FROM d $$;
-- Inserts a user that it does not know, updates one that it knows.
CREATE FUNCTION UpdateUsersDetails(User_Id int, User_LastName text, User_FirstName text,
    User_CellPhoneNumber text, User_OfficePhoneNumber text, User_EMailAddress text,
    User_DefaultDestination int, User_DefaultTimeSpanFrom text, User_DefaultTimeSpanTill text,
    User_DefaultPlacesAvailable int, User_Password text) RETURNS int LANGUAGE sql AS $$
    INSERT INTO Users VALUES (User_Id, User_LastName, User_FirstName, User_CellPhoneNumber,
        User_OfficePhoneNumber, User_EMailAddress, User_DefaultDestination, User_DefaultTimeSpanFrom,
        User_DefaultTimeSpanTill, User_DefaultPlacesAvailable, User_Password)
    ON CONFLICT ("User_Id") DO UPDATE SET ("User_LastName", "User_FirstName", "User_CellPhoneNumber",
        "User_OfficePhoneNumber", "User_EMailAddress", "User_DefaultDestination", "User_DefaultTimeSpanFrom",
        "User_DefaultTimeSpanTill", "User_DefaultPlacesAvailable", "User_Password") =
        (EXCLUDED."User_LastName", EXCLUDED."User_FirstName", EXCLUDED."User_CellPhoneNumber",
        EXCLUDED."User_OfficePhoneNumber", EXCLUDED."User_EMailAddress", EXCLUDED."User_DefaultDestination",
        EXCLUDED."User_DefaultTimeSpanFrom", EXCLUDED."User_DefaultTimeSpanTill",
        EXCLUDED."User_DefaultPlacesAvailable", EXCLUDED."User_Password");
    SELECT 1 $$;

-- TripsDal
CREATE FUNCTION GetAvailableTrips(TripAction int, TripDate timestamp) RETURNS TABLE
    ("Trip_Id" int, "Driver" text, "Destination" text, "Leaving" text, "Pickup" text, "Seats" int, "Comments" text)
    LANGUAGE sql AS $$
    SELECT t."Trip_Id", u."User_FirstName" || ' ' || u."User_LastName", t."TeurDestination",
        t."Trip_TimeSpanFrom", t."TeurPickupLocation", t."Trip_PlaceAvailable", t."Trip_Comments"
    FROM TripDetails t JOIN Users u ON u."User_Id" = t."Trip_UserId"
    WHERE t."Trip_Action" = TripAction AND t."Trip_Date" = TripDate::date
    ORDER BY t."Trip_TimeSpanFrom", t."Trip_Id" $$;
-- One trip by TripId when it is not 0, else a user's trips of one action on one date.
CREATE FUNCTION GetMyTripDetails(TripId int, TripAction int, TripDate timestamp, TripUserId int)
    RETURNS SETOF TripDetails LANGUAGE sql AS $$
    SELECT * FROM TripDetails
    WHERE CASE WHEN TripId <> 0 THEN "Trip_Id" = TripId
        ELSE "Trip_UserId" = TripUserId AND "Trip_Action" = TripAction AND "Trip_Date" = TripDate::date END
    ORDER BY "Trip_Id" $$;
-- The trips of the other action on the same date and destination whose times fit: an offer's
-- leaving time within an apply's from-till window. For an apply, Trip_MatchId is its own id where
-- the offer is joined to it, else -1.
CREATE FUNCTION GetTripMatch(TripId int, TripDate timestamp, Trip_Action int) RETURNS TABLE
    ("Trip_Id" int, "Trip_UserId" int, "PersonName" text, "Trip_CodeDestination" int, "TeurDestination" text,
     "Trip_TimeSpanFrom" text, "Trip_TimeSpanTill" text, "Trip_PlaceAvailable" int, "Trip_Status" int,
     "TeurStatus" text, "Trip_MatchId" int) LANGUAGE sql AS $$
    SELECT m."Trip_Id", m."Trip_UserId", u."User_FirstName" || ' ' || u."User_LastName", m."Trip_CodeDestination",
        m."TeurDestination", m."Trip_TimeSpanFrom", m."Trip_TimeSpanTill", m."Trip_PlaceAvailable", m."Trip_Status",
        m."TeurStatus", CASE WHEN Trip_Action = 2 AND m."Trip_MatchId" <> TripId THEN -1 ELSE m."Trip_MatchId" END
    FROM Trips t
    JOIN TripDetails m ON m."Trip_Action" <> t."Trip_Action" AND m."Trip_Date" = TripDate::date
        AND m."Trip_CodeDestination" = t."Trip_CodeDestination"
    JOIN Users u ON u."User_Id" = m."Trip_UserId"
    JOIN Trips o ON o."Trip_Id" = CASE WHEN t."Trip_Action" = 1 THEN t."Trip_Id" ELSE m."Trip_Id" END
    JOIN Trips a ON a."Trip_Id" = CASE WHEN t."Trip_Action" = 1 THEN m."Trip_Id" ELSE t."Trip_Id" END
    WHERE t."Trip_Id" = TripId
        AND ToMinutes(o."Trip_TimeSpanFrom") BETWEEN ToMinutes(a."Trip_TimeSpanFrom") AND ToMinutes(a."Trip_TimeSpanTill")
    ORDER BY m."Trip_TimeSpanFrom", m."Trip_Id" $$;
-- A new trip has no match (-1) and the NotActive status (1), from the table's defaults.
CREATE FUNCTION InsertTripDetails(Trip_UserId int, Trip_Action int, Trip_CodeDestination int, Trip_Comments text,
    Trip_Date timestamp, Trip_CodePickupLocation int, Trip_PlaceAvailable int, Trip_TimeSpanFrom text,
    Trip_TimeSpanTill text) RETURNS int LANGUAGE sql AS $$
    INSERT INTO Trips ("Trip_UserId", "Trip_Action", "Trip_CodeDestination", "Trip_Comments", "Trip_Date",
        "Trip_CodePickupLocation", "Trip_PlaceAvailable", "Trip_TimeSpanFrom", "Trip_TimeSpanTill")
    VALUES (Trip_UserId, Trip_Action, Trip_CodeDestination, Trip_Comments, Trip_Date::date,
        Trip_CodePickupLocation, Trip_PlaceAvailable, Trip_TimeSpanFrom, Trip_TimeSpanTill);
    SELECT 1 $$;
CREATE FUNCTION UpdateTripMatchId(TripId int, MatchId int) RETURNS int LANGUAGE sql AS $$
    WITH u AS (UPDATE Trips SET "Trip_MatchId" = MatchId WHERE "Trip_Id" = TripId RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION UpdateTripStatus(TripId int, Status int) RETURNS int LANGUAGE sql AS $$
    WITH u AS (UPDATE Trips SET "Trip_Status" = Status WHERE "Trip_Id" = TripId RETURNING 1)
    SELECT count(*)::int FROM u $$;
-- Adds Seats to the places left: -1 takes a seat, 1 gives it back.
CREATE FUNCTION UpdatePlacesAvailable(TripId int, Seats int) RETURNS int LANGUAGE sql AS $$
    WITH u AS (UPDATE Trips SET "Trip_PlaceAvailable" = "Trip_PlaceAvailable" + Seats WHERE "Trip_Id" = TripId RETURNING 1)
    SELECT count(*)::int FROM u $$;
-- Offers joined to the deleted trip lose that match.
CREATE FUNCTION DeleteTrip(TripId int) RETURNS int LANGUAGE sql AS $$
    UPDATE Trips SET "Trip_MatchId" = -1 WHERE "Trip_MatchId" = TripId;
    WITH d AS (DELETE FROM Trips WHERE "Trip_Id" = TripId RETURNING 1) SELECT count(*)::int FROM d $$;

-- Roles, for the company library's error page (BaseErrorPage asks whether an ID may see an
-- error's details).
CREATE TABLE UserRoles ("UserId" text, "RoleName" text, PRIMARY KEY ("UserId", "RoleName"));
INSERT INTO UserRoles VALUES ('1000', 'ErrorDetailsAdministrator');
CREATE FUNCTION Roles_IsUserInRole(UserId text, RoleName text) RETURNS TABLE ("IsInRole" int) LANGUAGE sql AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM UserRoles r WHERE r."UserId" = UserId AND r."RoleName" = RoleName)
        THEN 1 ELSE 0 END $$;
