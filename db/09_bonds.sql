-- Bonds: the bond master with its series, application categories (series categories), application-number ranges, cheque
-- favour, exchanges and collection banks (J46-J49); bond bids, one header a bid and one row a series (J50-J53; their PowerGate
-- funds are blocked and released by the fund procedures of 05_bids.sql); the bond PG bids' cheque details (J54).
-- Amounts of bids are in paise (nAmountToPay, nTotalAmount); the face value of a series is in rupees.
-- The detail lists of AddUpdateBond and AddUpdateSeriesCategry are XML: a root, one element a row, one child a field
-- (the element names are free; the fields are named below).

-- The bond master. 04_lookups.sql made it with the code and name that the client types read; the rest is added here.
-- sStatus 'A' active, 'I' inactive; sClientTypeList the client types (codes comma-separated) that may bid.
ALTER TABLE tblBondMaster
    ADD COLUMN IF NOT EXISTS sStatus           VARCHAR(5)    NOT NULL DEFAULT 'A',
    ADD COLUMN IF NOT EXISTS nRegistrarID      INT           NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS sLeadManager      VARCHAR(500)  NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sRating           VARCHAR(20)   NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sRatingAgency     VARCHAR(100)  NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sInvesmentDetails VARCHAR(2000) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sOtherDetails     VARCHAR(2000) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sProspectusLink   VARCHAR(500)  NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sClientTypeList   VARCHAR(500)  NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bGoldBond         TINYINT(1)    NULL,
    ADD COLUMN IF NOT EXISTS sModifiedBy       VARCHAR(50)   NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS dtModifiedDate    DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP;

-- The series of a bond (tenure, interest, buy-back) with the series codes of the exchanges.
-- SeriesDetails rows: sSeriesName, nFaceValue, nTenure (years), sInterestPayment, sBuyBackFacility (Y/N), sNSESeriesCode, sBSESeriesCode
CREATE TABLE tblBondSeries (
    nSeriesID        INT AUTO_INCREMENT PRIMARY KEY,
    sBondCode        VARCHAR(15)   NOT NULL,
    sSeriesName      VARCHAR(50)   NOT NULL,
    nFaceValue       DECIMAL(18,2) NOT NULL DEFAULT 0,
    nTenure          INT           NOT NULL DEFAULT 0,
    sInterestPayment VARCHAR(20)   NOT NULL DEFAULT '',
    sBuyBackFacility CHAR(1)       NOT NULL DEFAULT 'N',
    sNSESeriesCode   VARCHAR(10)   NOT NULL DEFAULT '',
    sBSESeriesCode   VARCHAR(10)   NOT NULL DEFAULT '',
    UNIQUE (sBondCode, sSeriesName)
);

-- The application categories of a bond (04_lookups.sql made them with their names): the bid window and the bond counts
ALTER TABLE tblBondCategory
    ADD COLUMN IF NOT EXISTS dtStartDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS dtEndDate   DATETIME NULL,
    ADD COLUMN IF NOT EXISTS nMinBonds   BIGINT   NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS nMultipleOf BIGINT   NOT NULL DEFAULT 0;

-- The series offered in an application category, with their rates (per cent) and redemption amount (rupees).
-- SeriesCategryDetails rows: nSeriesID (or sSeriesName), nCouponRate, nEffectiveYield, nRedemptionAmount
CREATE TABLE tblBondSeriesCategory (
    sBondCode         VARCHAR(15)   NOT NULL,
    nAppCategoryCode  INT           NOT NULL,
    nSeriesID         INT           NOT NULL,
    nCouponRate       DECIMAL(9,4)  NOT NULL DEFAULT 0,
    nEffectiveYield   DECIMAL(9,4)  NOT NULL DEFAULT 0,
    nRedemptionAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (sBondCode, nAppCategoryCode, nSeriesID)
);

-- The application-number ranges of a bond from which online bids get their numbers (per group when sGroupId is not empty).
-- ApplnNosDetails rows: nFromNo, nToNo, sGroupId
CREATE TABLE tblBondApplicationRange (
    nRangeId           INT AUTO_INCREMENT PRIMARY KEY,
    sBondCode          VARCHAR(15) NOT NULL,
    nFromApplicationNo BIGINT      NOT NULL,
    nToApplicationNo   BIGINT      NOT NULL,
    sGroupId           VARCHAR(20) NOT NULL DEFAULT '',
    KEY (sBondCode)
);

-- In whose favour the cheques of a bond are drawn. ChequeInFavourDetails rows: sFavouring, sBankId
CREATE TABLE tblBondChequeInFavour (
    nFavourId  INT AUTO_INCREMENT PRIMARY KEY,
    sBondCode  VARCHAR(15)  NOT NULL,
    sFavouring VARCHAR(200) NOT NULL,
    sBankId    VARCHAR(20)  NOT NULL DEFAULT '',
    KEY (sBondCode)
);

-- The exchanges of a bond with its symbol there. ExchangeDetails rows: nExchangeID (or the exchange name), sExchangeCode
CREATE TABLE tblBondExchange (
    sBondCode     VARCHAR(15) NOT NULL,
    nExchangeID   INT         NOT NULL,
    sExchangeCode VARCHAR(20) NOT NULL,
    PRIMARY KEY (sBondCode, nExchangeID)
);

-- The collection banks of a bond. BankDetails rows: sBankId (or the bank name)
CREATE TABLE tblBondCollectionBank (
    sBondCode VARCHAR(15) NOT NULL,
    sBankId   VARCHAR(20) NOT NULL,
    PRIMARY KEY (sBondCode, sBankId)
);

-- The bond bids, one row an application, with the client as the bid took it. nBidStatus as the IPO bids
-- (1 pending, 2 confirmed, 3 cancelled, 4 rejected): an online bid, its funds blocked in PowerGate, is confirmed when placed,
-- a cheque bid stays pending. nPaymentMode 1 online (PowerGate), 2 cheque. sExportStatus 'Y' once the bid went out in a
-- confirmed-orders file (then it can no longer be modified or cancelled)
CREATE TABLE tblBondTransaction (
    nTransactionNo       INT AUTO_INCREMENT PRIMARY KEY,
    sBondCode            VARCHAR(15)  NOT NULL,
    nApplicationNo       BIGINT       NOT NULL,
    nWAUserId            BIGINT       NULL,
    nClientCategory      INT          NOT NULL DEFAULT 0,
    sClientId            VARCHAR(20)  NOT NULL DEFAULT '',
    sGroupId             VARCHAR(20)  NOT NULL DEFAULT '',
    sFName               VARCHAR(100) NOT NULL DEFAULT '',
    sLName               VARCHAR(100) NOT NULL DEFAULT '',
    sClientTypeCode      VARCHAR(10)  NOT NULL DEFAULT '',
    sPAN                 VARCHAR(10)  NOT NULL DEFAULT '',
    sDPId                VARCHAR(20)  NOT NULL DEFAULT '',
    sBeneficiaryId       VARCHAR(20)  NOT NULL DEFAULT '',
    sBranchCode          VARCHAR(20)  NOT NULL DEFAULT '',
    sBrokerCode          VARCHAR(20)  NOT NULL DEFAULT '',
    sSubBrokerCode       VARCHAR(20)  NOT NULL DEFAULT '',
    sCustodianCode       VARCHAR(20)  NOT NULL DEFAULT '',
    sAddress1            VARCHAR(200) NOT NULL DEFAULT '',
    nPaymentMode         INT          NOT NULL DEFAULT 1,
    sPGRefNo             VARCHAR(30)  NOT NULL DEFAULT '',
    sChequeNo            VARCHAR(16)  NULL,
    sChequeMICRNo        VARCHAR(15)  NULL,
    sChequeBankId        VARCHAR(20)  NULL,
    sChequeBankBranch    VARCHAR(100) NULL,
    sChequeBankBranch1   VARCHAR(40)  NULL,
    sChequeAccountNo     VARCHAR(30)  NULL,
    dtChequeDate         DATE         NULL,
    nAmountToPay         BIGINT       NOT NULL DEFAULT 0,
    nRevisionNo          INT          NOT NULL DEFAULT 0,
    nBidStatus           INT          NOT NULL DEFAULT 1,
    bManualClient        TINYINT(1)   NOT NULL DEFAULT 0,
    bExternalApplication TINYINT(1)   NOT NULL DEFAULT 0,
    bAdminUser           TINYINT(1)   NOT NULL DEFAULT 0,
    sEnteredByClientId   VARCHAR(20)  NOT NULL DEFAULT '',
    sEnteredByGroupId    VARCHAR(20)  NOT NULL DEFAULT '',
    sExportStatus        CHAR(1)      NOT NULL DEFAULT 'N',
    dtBidDate            DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    dtModifiedDate       DATETIME     NULL,
    UNIQUE (sBondCode, nApplicationNo),
    KEY (nWAUserId)
);

-- The series of a bond bid: bonds applied for and their amount (paise)
CREATE TABLE tblBondTransactionSeries (
    nTransactionNo   INT        NOT NULL,
    nSeriesID        INT        NOT NULL,
    nNoOfBonds       BIGINT     NOT NULL,
    nTotalAmount     BIGINT     NOT NULL,
    sBuyBackFacility CHAR(1)    NOT NULL DEFAULT 'N',
    nRevisionNo      INT        NOT NULL DEFAULT 0,
    PRIMARY KEY (nTransactionNo, nSeriesID)
);

-- PowerGate products and their names (stp_GetPGProductName)
CREATE TABLE tblPGProductMaster (
    nProductCode INT         NOT NULL PRIMARY KEY,
    sProductName VARCHAR(50) NOT NULL
);
INSERT INTO tblPGProductMaster VALUES (1, 'EQUITY'), (2, 'DERIVATIVES'), (3, 'CURRENCY'), (7, 'IPO'), (8, 'MUTUAL FUND');

DELIMITER //

-- ===== Helpers =====

-- A date given as text: the forms of fnIPOToDateTime, else dd/MM/yyyy [HH:mm[:ss]]; NULL when empty or unreadable
CREATE OR REPLACE FUNCTION fnBondToDateTime(p_sDate VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
    RETURN COALESCE(fnIPOToDateTime(p_sDate), STR_TO_DATE(NULLIF(TRIM(p_sDate), ''), '%d/%m/%Y %H:%i:%s'),
                    STR_TO_DATE(NULLIF(TRIM(p_sDate), ''), '%d/%m/%Y %H:%i'), STR_TO_DATE(NULLIF(TRIM(p_sDate), ''), '%d/%m/%Y')) //

-- Field p_sField of row p_nRow of a detail XML
CREATE OR REPLACE FUNCTION fnBondXmlField(p_sXml TEXT, p_nRow INT, p_sField VARCHAR(50)) RETURNS VARCHAR(2000) DETERMINISTIC
    RETURN TRIM(ExtractValue(p_sXml, CONCAT('/*/*[', p_nRow, ']/', p_sField))) //

-- The bids of a bond as the lists read them: the header with its status text, category name, DP name and type
CREATE OR REPLACE VIEW vwBondTransaction AS
    SELECT t.*, s.sBidStatus, m.sBondName, IFNULL(NULLIF(c.sAppCategoryName, ''), a.sAppCategoryDesc) AS sAppCategoryName,
        IFNULL((SELECT MAX(d.sDPName) FROM tblWAClientDPDetails d WHERE d.nWAUserId = t.nWAUserId AND d.sDPId = t.sDPId
                AND d.sClientBeneficiaryId = t.sBeneficiaryId), '') AS sDPName,
        IF(t.sDPId LIKE 'IN%', 'NSDL', 'CDSL') AS sDPType
    FROM tblBondTransaction t JOIN tblBondMaster m ON m.sBondCode = t.sBondCode
    LEFT JOIN tblIPOOrderStatusMaster s ON s.nBidStatus = t.nBidStatus
    LEFT JOIN tblBondCategory c ON c.sBondCode = t.sBondCode AND c.nAppCategoryCode = t.nClientCategory
    LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = t.nClientCategory //

-- Bonds with their bid window (the earliest start and latest end of their categories; none yet: no dates)
CREATE OR REPLACE VIEW vwBondMasterList AS
    SELECT b.sBondCode, b.sBondName, b.sStatus, b.nRegistrarID, b.sLeadManager, b.sRating, b.sRatingAgency, b.bGoldBond,
        (SELECT MIN(c.dtStartDate) FROM tblBondCategory c WHERE c.sBondCode = b.sBondCode) AS dtStartDate,
        (SELECT MAX(c.dtEndDate) FROM tblBondCategory c WHERE c.sBondCode = b.sBondCode) AS dtEndDate,
        (SELECT COUNT(*) FROM tblBondSeries s WHERE s.sBondCode = b.sBondCode) AS nSeriesCount
    FROM tblBondMaster b //

-- ===== Bond master (J46, J47) =====

-- Mode A adds the bond (-1 when the code exists), mode E edits it (-1 when there is none); then the detail lists that are
-- given replace the bond's rows. Series are matched by name: a series that bids hold stays when the list leaves it out.
-- Scalar: 0 saved, -1 as above
CREATE OR REPLACE PROCEDURE stp_BondInsertUpdateBond(IN p_sBondCode VARCHAR(15), IN p_sBondName VARCHAR(100), IN p_sStatus VARCHAR(5),
    IN p_nRegistrarId INT, IN p_sLeadManager VARCHAR(500), IN p_sRating VARCHAR(20), IN p_sRatingAgency VARCHAR(100),
    IN p_sInvestDetails VARCHAR(2000), IN p_sOtherDetails VARCHAR(2000), IN p_sProspectus VARCHAR(500), IN p_sChequeInFavourDetails TEXT,
    IN p_sExchangeDetails TEXT, IN p_sBankDetails TEXT, IN p_sApplnNosDetails TEXT, IN p_sSeriesDetails TEXT, IN p_sMode VARCHAR(5),
    IN p_sModifiedBy VARCHAR(50), IN p_sClientTypeList VARCHAR(500), IN p_bGoldBond TINYINT(1))
BEGIN
    DECLARE v_i INT;
    DECLARE v_nRows INT;
    DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tblBondMaster WHERE sBondCode = p_sBondCode);
    IF (IFNULL(p_sMode, 'A') = 'A' AND v_bExists > 0) OR (p_sMode = 'E' AND v_bExists = 0) THEN
        SELECT -1;
    ELSE
        INSERT INTO tblBondMaster (sBondCode, sBondName) VALUES (p_sBondCode, p_sBondName) ON DUPLICATE KEY UPDATE sBondName = p_sBondName;
        UPDATE tblBondMaster SET sStatus = IFNULL(NULLIF(p_sStatus, ''), 'A'), nRegistrarID = IFNULL(p_nRegistrarId, 0),
            sLeadManager = IFNULL(p_sLeadManager, ''), sRating = IFNULL(p_sRating, ''), sRatingAgency = IFNULL(p_sRatingAgency, ''),
            sInvesmentDetails = IFNULL(p_sInvestDetails, ''), sOtherDetails = IFNULL(p_sOtherDetails, ''), sProspectusLink = IFNULL(p_sProspectus, ''),
            sClientTypeList = REPLACE(IFNULL(p_sClientTypeList, ''), ' ', ''), bGoldBond = p_bGoldBond,
            sModifiedBy = IFNULL(p_sModifiedBy, ''), dtModifiedDate = NOW()
        WHERE sBondCode = p_sBondCode;
        IF IFNULL(p_sSeriesDetails, '') <> '' THEN
            SET v_i = 1, v_nRows = ExtractValue(p_sSeriesDetails, 'count(/*/*)');
            CREATE OR REPLACE TEMPORARY TABLE tmpBondSeriesNames (sSeriesName VARCHAR(50) PRIMARY KEY);
            WHILE v_i <= v_nRows DO
                IF fnBondXmlField(p_sSeriesDetails, v_i, 'sSeriesName') <> '' THEN
                    INSERT INTO tblBondSeries (sBondCode, sSeriesName, nFaceValue, nTenure, sInterestPayment, sBuyBackFacility, sNSESeriesCode, sBSESeriesCode)
                    VALUES (p_sBondCode, fnBondXmlField(p_sSeriesDetails, v_i, 'sSeriesName'),
                        IFNULL(NULLIF(fnBondXmlField(p_sSeriesDetails, v_i, 'nFaceValue'), ''), 0), IFNULL(NULLIF(fnBondXmlField(p_sSeriesDetails, v_i, 'nTenure'), ''), 0),
                        fnBondXmlField(p_sSeriesDetails, v_i, 'sInterestPayment'), IF(fnBondXmlField(p_sSeriesDetails, v_i, 'sBuyBackFacility') = 'Y', 'Y', 'N'),
                        fnBondXmlField(p_sSeriesDetails, v_i, 'sNSESeriesCode'), fnBondXmlField(p_sSeriesDetails, v_i, 'sBSESeriesCode'))
                    ON DUPLICATE KEY UPDATE nFaceValue = VALUES(nFaceValue), nTenure = VALUES(nTenure), sInterestPayment = VALUES(sInterestPayment),
                        sBuyBackFacility = VALUES(sBuyBackFacility), sNSESeriesCode = VALUES(sNSESeriesCode), sBSESeriesCode = VALUES(sBSESeriesCode);
                    INSERT IGNORE INTO tmpBondSeriesNames VALUES (fnBondXmlField(p_sSeriesDetails, v_i, 'sSeriesName'));
                END IF;
                SET v_i = v_i + 1;
            END WHILE;
            DELETE s FROM tblBondSeries s WHERE s.sBondCode = p_sBondCode
                AND s.sSeriesName NOT IN (SELECT sSeriesName FROM tmpBondSeriesNames)
                AND NOT EXISTS (SELECT 1 FROM tblBondTransactionSeries ts WHERE ts.nSeriesID = s.nSeriesID);
            DELETE c FROM tblBondSeriesCategory c WHERE c.sBondCode = p_sBondCode
                AND NOT EXISTS (SELECT 1 FROM tblBondSeries s WHERE s.nSeriesID = c.nSeriesID);
            DROP TEMPORARY TABLE tmpBondSeriesNames;
        END IF;
        IF IFNULL(p_sApplnNosDetails, '') <> '' THEN
            DELETE FROM tblBondApplicationRange WHERE sBondCode = p_sBondCode;
            SET v_i = 1, v_nRows = ExtractValue(p_sApplnNosDetails, 'count(/*/*)');
            WHILE v_i <= v_nRows DO
                IF fnBondXmlField(p_sApplnNosDetails, v_i, 'nFromNo') REGEXP '^[0-9]+$' AND fnBondXmlField(p_sApplnNosDetails, v_i, 'nToNo') REGEXP '^[0-9]+$' THEN
                    INSERT INTO tblBondApplicationRange (sBondCode, nFromApplicationNo, nToApplicationNo, sGroupId)
                    VALUES (p_sBondCode, fnBondXmlField(p_sApplnNosDetails, v_i, 'nFromNo'), fnBondXmlField(p_sApplnNosDetails, v_i, 'nToNo'),
                            fnBondXmlField(p_sApplnNosDetails, v_i, 'sGroupId'));
                END IF;
                SET v_i = v_i + 1;
            END WHILE;
        END IF;
        IF IFNULL(p_sChequeInFavourDetails, '') <> '' THEN
            DELETE FROM tblBondChequeInFavour WHERE sBondCode = p_sBondCode;
            SET v_i = 1, v_nRows = ExtractValue(p_sChequeInFavourDetails, 'count(/*/*)');
            WHILE v_i <= v_nRows DO
                INSERT INTO tblBondChequeInFavour (sBondCode, sFavouring, sBankId)
                VALUES (p_sBondCode, fnBondXmlField(p_sChequeInFavourDetails, v_i, 'sFavouring'), fnBondXmlField(p_sChequeInFavourDetails, v_i, 'sBankId'));
                SET v_i = v_i + 1;
            END WHILE;
        END IF;
        IF IFNULL(p_sExchangeDetails, '') <> '' THEN
            DELETE FROM tblBondExchange WHERE sBondCode = p_sBondCode;
            SET v_i = 1, v_nRows = ExtractValue(p_sExchangeDetails, 'count(/*/*)');
            WHILE v_i <= v_nRows DO
                INSERT IGNORE INTO tblBondExchange (sBondCode, nExchangeID, sExchangeCode)
                SELECT p_sBondCode, nExchangeID, UPPER(fnBondXmlField(p_sExchangeDetails, v_i, 'sExchangeCode')) FROM tblIPOExchangeMaster
                WHERE fnBondXmlField(p_sExchangeDetails, v_i, 'nExchangeID') IN (CAST(nExchangeID AS CHAR), sExchangeName);
                SET v_i = v_i + 1;
            END WHILE;
        END IF;
        IF IFNULL(p_sBankDetails, '') <> '' THEN
            DELETE FROM tblBondCollectionBank WHERE sBondCode = p_sBondCode;
            SET v_i = 1, v_nRows = ExtractValue(p_sBankDetails, 'count(/*/*)');
            WHILE v_i <= v_nRows DO
                INSERT IGNORE INTO tblBondCollectionBank (sBondCode, sBankId)
                SELECT p_sBondCode, sBankId FROM tblIPOBankMaster WHERE fnBondXmlField(p_sBankDetails, v_i, 'sBankId') IN (sBankId, sBankName);
                SET v_i = v_i + 1;
            END WHILE;
        END IF;
        SELECT 0;
    END IF;
END //

-- One bond: T0 its categories, T1 series, T2 application ranges, T3 cheque favour, T4 exchanges, T5 collection banks, T6 the master row
CREATE OR REPLACE PROCEDURE stp_BondGetBondSeriesDetails(IN p_sBondCode VARCHAR(15))
BEGIN
    SELECT c.*, IFNULL(NULLIF(c.sAppCategoryName, ''), a.sAppCategoryDesc) AS sCategoryName FROM tblBondCategory c
        LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = c.nAppCategoryCode WHERE c.sBondCode = p_sBondCode ORDER BY c.nAppCategoryCode;
    SELECT * FROM tblBondSeries WHERE sBondCode = p_sBondCode ORDER BY nSeriesID;
    SELECT sBondCode, nRangeId, nFromApplicationNo, nToApplicationNo, sGroupId FROM tblBondApplicationRange WHERE sBondCode = p_sBondCode ORDER BY nFromApplicationNo;
    SELECT sBondCode, sFavouring, sBankId FROM tblBondChequeInFavour WHERE sBondCode = p_sBondCode ORDER BY nFavourId;
    SELECT e.sBondCode, e.nExchangeID, x.sExchangeName, e.sExchangeCode FROM tblBondExchange e
        JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID WHERE e.sBondCode = p_sBondCode ORDER BY e.nExchangeID;
    SELECT b.sBondCode, b.sBankId, k.sBankName FROM tblBondCollectionBank b JOIN tblIPOBankMaster k ON k.sBankId = b.sBankId
        WHERE b.sBondCode = p_sBondCode ORDER BY k.sBankName;
    SELECT m.sBondCode, m.sBondName, m.sStatus, m.nRegistrarID, m.sLeadManager, m.sRating, m.sRatingAgency, m.sInvesmentDetails, m.sOtherDetails,
        m.sProspectusLink, m.sClientTypeList, m.bGoldBond, m.sModifiedBy, m.dtModifiedDate, IFNULL(r.sRegistrarName, '') AS sRegistrarName FROM tblBondMaster m
        LEFT JOIN tblIPORegistrarMaster r ON r.nRegistrarID = m.nRegistrarID WHERE m.sBondCode = p_sBondCode;
END //

-- T0 current, T1 forthcoming (or without a bid window yet), T2 past bonds; the filter C, F or P keeps only that list, any
-- other filter is a part of the code or name; status 1: active bonds only
CREATE OR REPLACE PROCEDURE stp_BondGetCurrentPastFutureBond(IN p_sFilter VARCHAR(100), IN p_nStatus INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmpBondList AS
        SELECT *, IF(dtStartDate IS NULL OR dtStartDate > NOW(), 'F', IF(dtEndDate < NOW(), 'P', 'C')) AS sListType FROM vwBondMasterList
        WHERE (IFNULL(p_nStatus, 0) <> 1 OR sStatus = 'A')
          AND (IFNULL(p_sFilter, '') IN ('', 'C', 'F', 'P') OR sBondCode LIKE CONCAT('%', p_sFilter, '%') OR sBondName LIKE CONCAT('%', p_sFilter, '%'));
    IF IFNULL(p_sFilter, '') IN ('C', 'F', 'P') THEN
        DELETE FROM tmpBondList WHERE sListType <> p_sFilter;
    END IF;
    SELECT * FROM tmpBondList WHERE sListType = 'C' ORDER BY dtEndDate;
    SELECT * FROM tmpBondList WHERE sListType = 'F' ORDER BY dtStartDate;
    SELECT * FROM tmpBondList WHERE sListType = 'P' ORDER BY dtEndDate DESC;
    DROP TEMPORARY TABLE tmpBondList;
END //

-- Bonds whose name and code hold the keys, bidding within the dates given (each NULL or '' = not given)
CREATE OR REPLACE PROCEDURE stp_BondGetBondList(IN p_sBondName VARCHAR(100), IN p_sBondCode VARCHAR(15), IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50))
    SELECT * FROM vwBondMasterList
    WHERE (IFNULL(p_sBondName, '') = '' OR sBondName LIKE CONCAT('%', p_sBondName, '%'))
      AND (IFNULL(p_sBondCode, '') = '' OR sBondCode LIKE CONCAT('%', p_sBondCode, '%'))
      AND (fnBondToDateTime(p_sFromDate) IS NULL OR dtEndDate >= fnBondToDateTime(p_sFromDate))
      AND (fnBondToDateTime(p_sToDate) IS NULL OR DATE(dtStartDate) <= DATE(fnBondToDateTime(p_sToDate)))
    ORDER BY dtStartDate DESC, sBondCode //

-- The codes and names of the active bonds
CREATE OR REPLACE PROCEDURE stp_BondGetBondCodes()
    SELECT sBondCode, sBondName FROM tblBondMaster WHERE sStatus = 'A' ORDER BY sBondName //

-- The series of a bond
CREATE OR REPLACE PROCEDURE stp_GetSerieslist(IN p_sBondCode VARCHAR(15))
    SELECT nSeriesID, sBondCode, sSeriesName, nFaceValue, nTenure, sInterestPayment, sBuyBackFacility, sNSESeriesCode, sBSESeriesCode
    FROM tblBondSeries WHERE sBondCode = p_sBondCode ORDER BY nSeriesID //

-- The client types that may bid in a bond, with their names
CREATE OR REPLACE PROCEDURE stp_BondGetClientTypeForBond(IN p_sBondCode VARCHAR(15))
    SELECT c.sClientTypeCode, c.sClientTypeName FROM tblBondMaster b JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, b.sClientTypeList)
    WHERE b.sBondCode = p_sBondCode ORDER BY c.sClientTypeCode //

-- ===== Bond validations (J48) =====

-- 1 when the bond exists, else 0
CREATE OR REPLACE PROCEDURE stp_BondIsBondExist(IN p_sBondCode VARCHAR(15))
    SELECT COUNT(*) FROM tblBondMaster WHERE sBondCode = p_sBondCode //

-- 1 when the end date-time is past
CREATE OR REPLACE PROCEDURE stp_BondIsPastBond(IN p_sEndDateTime VARCHAR(50))
    SELECT IF(fnBondToDateTime(p_sEndDateTime) < NOW(), 1, 0) //

-- 1 when the start date-time is still to come
CREATE OR REPLACE PROCEDURE stp_BondIsFutureBond(IN p_sStartDateTime VARCHAR(50))
    SELECT IF(fnBondToDateTime(p_sStartDateTime) > NOW(), 1, 0) //

-- The bonds that already use the exchange codes given
CREATE OR REPLACE PROCEDURE stp_BondValidateExchangeCodes(IN p_sNSECode VARCHAR(20), IN p_sBSECode VARCHAR(20), IN p_sMCXCode VARCHAR(20))
    SELECT e.sBondCode, x.sExchangeName, e.sExchangeCode FROM tblBondExchange e JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
    WHERE (x.sExchangeName = 'NSE' AND e.sExchangeCode = p_sNSECode) OR (x.sExchangeName = 'BSE' AND e.sExchangeCode = p_sBSECode)
       OR (x.sExchangeName = 'MCX' AND e.sExchangeCode = p_sMCXCode) //

-- The highest application number that the bids of a bond hold (within the range of id p_nId when it is one of the bond's ranges)
CREATE OR REPLACE PROCEDURE stp_BondApplicationStatus(IN p_sBondCode VARCHAR(15), IN p_nId INT)
    SELECT t.nApplicationNo FROM tblBondTransaction t
    WHERE t.sBondCode = p_sBondCode
      AND (NOT EXISTS (SELECT 1 FROM tblBondApplicationRange r WHERE r.nRangeId = p_nId AND r.sBondCode = p_sBondCode)
           OR EXISTS (SELECT 1 FROM tblBondApplicationRange r WHERE r.nRangeId = p_nId AND t.nApplicationNo BETWEEN r.nFromApplicationNo AND r.nToApplicationNo))
    ORDER BY t.nApplicationNo DESC LIMIT 1 //

-- 1 when the range (of the group) may be set; 0 it overlaps a range of another group (flag 'E': the group's own ranges are the
-- ones edited), -1 it is no range (numbers, from <= to), -2 bids of another group hold numbers in it
CREATE OR REPLACE PROCEDURE stp_BondAppRangeEditionAllowed(IN p_sBondCode VARCHAR(15), IN p_sGroupId VARCHAR(20), IN p_sFromNo VARCHAR(20),
    IN p_sToNo VARCHAR(20), IN p_sFlag VARCHAR(5))
    SELECT CASE
        WHEN NOT (p_sFromNo REGEXP '^[0-9]+$' AND p_sToNo REGEXP '^[0-9]+$') OR CAST(p_sFromNo AS UNSIGNED) > CAST(p_sToNo AS UNSIGNED) THEN -1
        WHEN EXISTS (SELECT 1 FROM tblBondApplicationRange r WHERE r.sBondCode = p_sBondCode
                     AND r.nFromApplicationNo <= CAST(p_sToNo AS UNSIGNED) AND r.nToApplicationNo >= CAST(p_sFromNo AS UNSIGNED)
                     AND NOT (IFNULL(p_sFlag, '') = 'E' AND r.sGroupId = IFNULL(p_sGroupId, ''))) THEN 0
        WHEN EXISTS (SELECT 1 FROM tblBondTransaction t WHERE t.sBondCode = p_sBondCode AND t.sGroupId <> IFNULL(p_sGroupId, '')
                     AND t.nApplicationNo BETWEEN CAST(p_sFromNo AS UNSIGNED) AND CAST(p_sToNo AS UNSIGNED)) THEN -2
        ELSE 1 END //

-- The bids of a bond (of one category when given) placed before the new start or after the new end date
-- (flag 1: start only, 2: end only, else both; a date on or before 01-Jan-1990 is not given)
CREATE OR REPLACE PROCEDURE stp_BondBidsOutsideDates(IN p_sBondCode VARCHAR(15), IN p_nCategory INT, IN p_sEndDateTime VARCHAR(50),
    IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
BEGIN
    DECLARE v_dtStart DATETIME DEFAULT IF(IFNULL(p_nFlag, 0) = 2 OR fnBondToDateTime(p_sStartDateTime) <= '1990-01-01', NULL, fnBondToDateTime(p_sStartDateTime));
    DECLARE v_dtEnd DATETIME DEFAULT IF(IFNULL(p_nFlag, 0) = 1 OR fnBondToDateTime(p_sEndDateTime) <= '1990-01-01', NULL, fnBondToDateTime(p_sEndDateTime));
    SELECT sBondCode, nApplicationNo, nClientCategory, nBidStatus, dtBidDate FROM tblBondTransaction
    WHERE sBondCode = p_sBondCode AND (p_nCategory IS NULL OR nClientCategory = p_nCategory) AND nBidStatus NOT IN (3, 4)
      AND (dtBidDate < v_dtStart OR dtBidDate > v_dtEnd) ORDER BY dtBidDate;
END //

CREATE OR REPLACE PROCEDURE stp_ValidateBondDates(IN p_sBondCode VARCHAR(15), IN p_sEndDateTime VARCHAR(50), IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
    CALL stp_BondBidsOutsideDates(p_sBondCode, NULL, p_sEndDateTime, p_sStartDateTime, p_nFlag) //

CREATE OR REPLACE PROCEDURE stp_ValidateBondCategryDates(IN p_sBondCode VARCHAR(15), IN p_nAppCategory INT, IN p_sEndDateTime VARCHAR(50),
    IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
    CALL stp_BondBidsOutsideDates(p_sBondCode, p_nAppCategory, p_sEndDateTime, p_sStartDateTime, p_nFlag) //

-- ===== Series categories (J49) =====

-- Mode A sets up an application category of a bond (-1 when it is set up already), mode E edits it (-1 when it is not);
-- the series rows given replace the category's series (only the series p_nSeriesId when it is given; a row naming no series
-- of the bond is passed over). Scalar: 0 saved, -1 as above
CREATE OR REPLACE PROCEDURE stp_BondInsertUpdateSeriesCatgry(IN p_sBondCode VARCHAR(15), IN p_nAppCategory INT, IN p_dtStartDate DATETIME,
    IN p_dtEndDate DATETIME, IN p_nMinBonds BIGINT, IN p_nMultipleOf BIGINT, IN p_sSeriesCategryDetails TEXT, IN p_sMode VARCHAR(5), IN p_nSeriesId INT)
BEGIN
    DECLARE v_i INT DEFAULT 1;
    DECLARE v_nRows INT DEFAULT IFNULL(ExtractValue(p_sSeriesCategryDetails, 'count(/*/*)'), 0);
    DECLARE v_bSetUp INT DEFAULT (SELECT COUNT(*) FROM tblBondCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nAppCategory AND dtStartDate IS NOT NULL);
    IF NOT EXISTS (SELECT 1 FROM tblBondMaster WHERE sBondCode = p_sBondCode) OR (IFNULL(p_sMode, 'A') = 'A' AND v_bSetUp > 0)
       OR (p_sMode = 'E' AND v_bSetUp = 0) THEN
        SELECT -1;
    ELSE
        INSERT INTO tblBondCategory (sBondCode, nAppCategoryCode, sAppCategoryName, sAppCategoryShortName, dtStartDate, dtEndDate, nMinBonds, nMultipleOf)
        SELECT p_sBondCode, p_nAppCategory, IFNULL(MAX(sAppCategoryDesc), CONCAT('Category ', p_nAppCategory)), IFNULL(MAX(sAppShortDesc), ''),
            p_dtStartDate, p_dtEndDate, IFNULL(p_nMinBonds, 0), IFNULL(p_nMultipleOf, 0)
        FROM tblIPOAppCategoryMaster WHERE nAppCategoryCode = p_nAppCategory
        ON DUPLICATE KEY UPDATE dtStartDate = p_dtStartDate, dtEndDate = p_dtEndDate, nMinBonds = IFNULL(p_nMinBonds, 0), nMultipleOf = IFNULL(p_nMultipleOf, 0);
        IF v_nRows > 0 THEN
            DELETE FROM tblBondSeriesCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nAppCategory
                AND (IFNULL(p_nSeriesId, 0) = 0 OR nSeriesID = p_nSeriesId);
            WHILE v_i <= v_nRows DO
                INSERT INTO tblBondSeriesCategory
                SELECT p_sBondCode, p_nAppCategory, s.nSeriesID,
                    IFNULL(NULLIF(fnBondXmlField(p_sSeriesCategryDetails, v_i, 'nCouponRate'), ''), 0),
                    IFNULL(NULLIF(fnBondXmlField(p_sSeriesCategryDetails, v_i, 'nEffectiveYield'), ''), 0),
                    IFNULL(NULLIF(fnBondXmlField(p_sSeriesCategryDetails, v_i, 'nRedemptionAmount'), ''), 0)
                FROM tblBondSeries s WHERE s.sBondCode = p_sBondCode AND (IFNULL(p_nSeriesId, 0) = 0 OR s.nSeriesID = p_nSeriesId)
                  AND (CAST(s.nSeriesID AS CHAR) = fnBondXmlField(p_sSeriesCategryDetails, v_i, 'nSeriesID')
                       OR s.sSeriesName = fnBondXmlField(p_sSeriesCategryDetails, v_i, 'sSeriesName'))
                ORDER BY s.nSeriesID LIMIT 1
                ON DUPLICATE KEY UPDATE nCouponRate = VALUES(nCouponRate), nEffectiveYield = VALUES(nEffectiveYield), nRedemptionAmount = VALUES(nRedemptionAmount);
                SET v_i = v_i + 1;
            END WHILE;
        END IF;
        SELECT 0;
    END IF;
END //

-- Removes the set-up of a bond's application category with its series: 0, -1 when bids of the category stand
CREATE OR REPLACE PROCEDURE stp_BondRemoveBondCategory(IN p_sBondCode VARCHAR(15), IN p_nAppCategory INT)
BEGIN
    IF EXISTS (SELECT 1 FROM tblBondTransaction WHERE sBondCode = p_sBondCode AND nClientCategory = p_nAppCategory AND nBidStatus NOT IN (3, 4)) THEN
        SELECT -1;
    ELSE
        DELETE FROM tblBondSeriesCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nAppCategory;
        UPDATE tblBondCategory SET dtStartDate = NULL, dtEndDate = NULL, nMinBonds = 0, nMultipleOf = 0
        WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nAppCategory;
        SELECT 0;
    END IF;
END //

-- The application categories in which a series (by name) is offered: a series that a category offers cannot be removed
CREATE OR REPLACE PROCEDURE stp_GetBondSeriesCategry(IN p_sBondCode VARCHAR(15), IN p_sSeriesName VARCHAR(50))
    SELECT c.sBondCode, c.nAppCategoryCode, s.nSeriesID, s.sSeriesName, c.nCouponRate FROM tblBondSeriesCategory c
    JOIN tblBondSeries s ON s.nSeriesID = c.nSeriesID WHERE c.sBondCode = p_sBondCode AND s.sSeriesName = p_sSeriesName
    ORDER BY c.nAppCategoryCode //

-- The series of a bond that live bids hold, with their bids and bonds
CREATE OR REPLACE PROCEDURE stp_GetBondSeriesTransaction(IN p_sBondCode VARCHAR(15))
    SELECT s.nSeriesID, s.sSeriesName, COUNT(*) AS nBidCount, SUM(ts.nNoOfBonds) AS nNoOfBonds FROM tblBondTransactionSeries ts
    JOIN tblBondTransaction t ON t.nTransactionNo = ts.nTransactionNo AND t.nBidStatus NOT IN (3, 4)
    JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID WHERE t.sBondCode = p_sBondCode
    GROUP BY s.nSeriesID, s.sSeriesName ORDER BY s.nSeriesID //

-- The application categories of a bond that live bids hold, with their bids
CREATE OR REPLACE PROCEDURE stp_GetBondCategryTransaction(IN p_sBondCode VARCHAR(15))
    SELECT nClientCategory AS nAppCategoryCode, MAX(sAppCategoryName) AS sAppCategoryName, COUNT(*) AS nBidCount FROM vwBondTransaction
    WHERE sBondCode = p_sBondCode AND nBidStatus NOT IN (3, 4) GROUP BY nClientCategory ORDER BY nClientCategory //

-- ===== Look-ups for the bond bid (J50) =====

-- The application categories of a bond that are set up, with their bid window and bond counts
CREATE OR REPLACE PROCEDURE stp_GetInstTypeAppCategory(IN p_sBondCode VARCHAR(15))
    SELECT c.sBondCode, c.nAppCategoryCode, IFNULL(NULLIF(c.sAppCategoryName, ''), a.sAppCategoryDesc) AS sAppCategoryName,
        c.sAppCategoryShortName, c.dtStartDate, c.dtEndDate, c.nMinBonds, c.nMultipleOf, IF(NOW() BETWEEN c.dtStartDate AND c.dtEndDate, 1, 0) AS bOpen
    FROM tblBondCategory c LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = c.nAppCategoryCode
    WHERE c.sBondCode = p_sBondCode AND c.dtStartDate IS NOT NULL ORDER BY c.nAppCategoryCode //

-- The series of a bond offered in a category with their rates; flag: only the series of that buy-back facility (Y/N);
-- mode 'A' (a new bid): only while the category's window is open (each NULL or '' = not given)
CREATE OR REPLACE PROCEDURE stp_GetSeriesIntDetails(IN p_sBondCode VARCHAR(15), IN p_nAppCategory INT, IN p_sFlag VARCHAR(5), IN p_sMode VARCHAR(5))
    SELECT s.nSeriesID, s.sSeriesName, s.nFaceValue, s.nTenure, s.sInterestPayment, s.sBuyBackFacility, sc.nCouponRate, sc.nEffectiveYield,
        sc.nRedemptionAmount, c.nMinBonds, c.nMultipleOf, c.dtStartDate, c.dtEndDate
    FROM tblBondSeriesCategory sc JOIN tblBondSeries s ON s.nSeriesID = sc.nSeriesID
    JOIN tblBondCategory c ON c.sBondCode = sc.sBondCode AND c.nAppCategoryCode = sc.nAppCategoryCode
    WHERE sc.sBondCode = p_sBondCode AND sc.nAppCategoryCode = p_nAppCategory
      AND (IFNULL(p_sFlag, '') = '' OR s.sBuyBackFacility = p_sFlag)
      AND (IFNULL(p_sMode, '') <> 'A' OR NOW() BETWEEN c.dtStartDate AND c.dtEndDate)
    ORDER BY s.nSeriesID //

-- One category of a bond: T0 its set-up, T1 its series with their rates
CREATE OR REPLACE PROCEDURE stp_GetCatSeriesDetails(IN p_sBondCode VARCHAR(15), IN p_nCatId INT)
BEGIN
    SELECT * FROM tblBondCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nCatId;
    CALL stp_GetSeriesIntDetails(p_sBondCode, p_nCatId, NULL, NULL);
END //

-- The categories of a bond that offer a series
CREATE OR REPLACE PROCEDURE stp_GetAllowedCategory(IN p_sBondCode VARCHAR(15), IN p_nSeriesId INT)
    SELECT c.nAppCategoryCode, IFNULL(NULLIF(c.sAppCategoryName, ''), a.sAppCategoryDesc) AS sAppCategoryName, sc.nCouponRate
    FROM tblBondSeriesCategory sc JOIN tblBondCategory c ON c.sBondCode = sc.sBondCode AND c.nAppCategoryCode = sc.nAppCategoryCode
    LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = c.nAppCategoryCode
    WHERE sc.sBondCode = p_sBondCode AND sc.nSeriesID = p_nSeriesId ORDER BY c.nAppCategoryCode //

-- The categories of a bond in which a client type (by code or name) may bid, with the amount band of the client type
-- (nCondition 0 none, 1 up to nAmount, 2 above nAmount; rupees) and its bond exchange code
CREATE OR REPLACE PROCEDURE stp_GetClientTypeValidAmount(IN p_sClientTypeCode VARCHAR(10), IN p_sClientTypeName VARCHAR(100), IN p_sBondCode VARCHAR(15))
    SELECT ct.sClientTypeCode, ct.sClientTypeName, m.nAppCategoryCode, e.nAmount, IFNULL(e.nCondition, 0) AS nCondition, e.sBondExchCode
    FROM tblIPOClientTypeMaster ct
    JOIN tblInstrClientType m ON m.sInstrType = 'BOND' AND m.sInstrCode = p_sBondCode AND FIND_IN_SET(ct.sClientTypeCode, m.sClientTypeCode)
    LEFT JOIN tblIPOClientTypeExchangeCode e ON e.sClientTypeCode = ct.sClientTypeCode AND e.bCounter = 0
        AND e.nId = (SELECT MIN(x.nId) FROM tblIPOClientTypeExchangeCode x WHERE x.sClientTypeCode = ct.sClientTypeCode AND x.bCounter = 0)
    WHERE (IFNULL(p_sClientTypeCode, '') = '' OR ct.sClientTypeCode = p_sClientTypeCode)
      AND (IFNULL(p_sClientTypeName, '') = '' OR ct.sClientTypeName = p_sClientTypeName)
    ORDER BY m.nAppCategoryCode //

-- ===== PowerGate product names (the fund procedures, stp_GetOrderTxnDetails, stp_PGInsertFundAllocationRequest, ..., are 05_bids.sql's) =====

-- The name of a product
CREATE OR REPLACE PROCEDURE stp_GetPGProductName(IN p_sProductCode VARCHAR(10))
    SELECT sProductName FROM tblPGProductMaster WHERE CAST(nProductCode AS CHAR) = p_sProductCode //

-- ===== Bond bids (J51, J52) =====

-- The bids that a client (by WebAdmin id, else by PAN) holds in a bond, cancelled and rejected ones aside
CREATE OR REPLACE PROCEDURE stp_BondGetNoOfTransaction(IN p_sBondCode VARCHAR(15), IN p_sWAUserId VARCHAR(20), IN p_sPAN VARCHAR(10))
    SELECT COUNT(*) AS nOrderCount FROM tblBondTransaction
    WHERE sBondCode = p_sBondCode AND nBidStatus NOT IN (3, 4)
      AND ((IFNULL(p_sWAUserId, '') <> '' AND CAST(nWAUserId AS CHAR) = p_sWAUserId) OR (IFNULL(p_sPAN, '') <> '' AND sPAN = p_sPAN)) //

-- A manually given application number: 0 free (or none given), -1 it lies in a range of the bond's own numbers, 1 a bid holds it
CREATE OR REPLACE PROCEDURE stp_BondCheckManualApplicationNo(IN p_nApplicationNo BIGINT, IN p_sBondCode VARCHAR(15))
    SELECT CASE WHEN IFNULL(p_nApplicationNo, 0) = 0 THEN 0
                WHEN EXISTS (SELECT 1 FROM tblBondApplicationRange WHERE sBondCode = p_sBondCode
                             AND p_nApplicationNo BETWEEN nFromApplicationNo AND nToApplicationNo) THEN -1
                WHEN EXISTS (SELECT 1 FROM tblBondTransaction WHERE sBondCode = p_sBondCode AND nApplicationNo = p_nApplicationNo) THEN 1
                ELSE 0 END AS nResult //

-- Reads the series of a bid (<SeriesDetails><Series><nNoOfBonds/><sBuyBackFacility/><nSeriesID/><nTotalAmount/></Series>...) into
-- tmpBondBidSeries; 0 when every series is one the bond offers in the category, else -3
CREATE OR REPLACE PROCEDURE stp_BondReadBidSeries(IN p_sBondCode VARCHAR(15), IN p_nCategory INT, IN p_sSeriesXml TEXT, OUT p_nResult INT)
BEGIN
    DECLARE v_i INT DEFAULT 1;
    DECLARE v_nRows INT DEFAULT IFNULL(ExtractValue(p_sSeriesXml, 'count(/*/*)'), 0);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondBidSeries (nSeriesID INT PRIMARY KEY, nNoOfBonds BIGINT, nTotalAmount BIGINT, sBuyBackFacility CHAR(1));
    WHILE v_i <= v_nRows DO
        INSERT INTO tmpBondBidSeries VALUES (CAST(fnBondXmlField(p_sSeriesXml, v_i, 'nSeriesID') AS SIGNED),
            CAST(fnBondXmlField(p_sSeriesXml, v_i, 'nNoOfBonds') AS SIGNED), ROUND(CAST(fnBondXmlField(p_sSeriesXml, v_i, 'nTotalAmount') AS DECIMAL(20,2))),
            IF(fnBondXmlField(p_sSeriesXml, v_i, 'sBuyBackFacility') = 'Y', 'Y', 'N'))
        ON DUPLICATE KEY UPDATE nNoOfBonds = nNoOfBonds + VALUES(nNoOfBonds), nTotalAmount = nTotalAmount + VALUES(nTotalAmount);
        SET v_i = v_i + 1;
    END WHILE;
    SET p_nResult = IF(v_nRows = 0 OR EXISTS (SELECT 1 FROM tmpBondBidSeries b WHERE b.nNoOfBonds <= 0 OR NOT EXISTS
        (SELECT 1 FROM tblBondSeriesCategory sc WHERE sc.sBondCode = p_sBondCode AND sc.nAppCategoryCode = p_nCategory AND sc.nSeriesID = b.nSeriesID)), -3, 0);
END //

-- Places a bond bid with its series. The application number is the one given, else the next free number of the bond's range
-- for the entering group (a range of no group serves all). An online bid (funds blocked) is confirmed, a cheque bid pending.
-- T0: nSuccess 0 placed, -1 the bond is not active, -2 outside the category's bid window, -3 error (a series the category does
-- not offer), -4 no application number left; nApplicationNo
CREATE OR REPLACE PROCEDURE stp_BondAddTransaction(IN p_nWAUserId BIGINT, IN p_sUnused VARCHAR(20), IN p_nCategory INT, IN p_sDPId VARCHAR(20),
    IN p_sBeneficiaryId VARCHAR(20), IN p_nApplicationNo BIGINT, IN p_sBondCode VARCHAR(15), IN p_sEnteredByClientId VARCHAR(20),
    IN p_sEnteredByGroupId VARCHAR(20), IN p_nPaymentMode INT, IN p_sPGRefNo VARCHAR(30), IN p_sChequeNo VARCHAR(16), IN p_sMICR VARCHAR(15),
    IN p_sChequeBranch VARCHAR(100), IN p_nTotalAmount DOUBLE, IN p_dtChequeDate DATETIME, IN p_bManualClient TINYINT(1), IN p_sClientId VARCHAR(20),
    IN p_sGroupId VARCHAR(20), IN p_sFName VARCHAR(100), IN p_sLName VARCHAR(100), IN p_sClientType VARCHAR(10), IN p_sBranchCode VARCHAR(20),
    IN p_sBrokerCode VARCHAR(20), IN p_sPAN VARCHAR(10), IN p_sSubBrokerCode VARCHAR(20), IN p_sAddress1 VARCHAR(200), IN p_sCustodianCode VARCHAR(20),
    IN p_bAdminUser TINYINT(1), IN p_sSeriesXml TEXT, IN p_bExternalApplication TINYINT(1))
proc: BEGIN
    DECLARE v_nResult INT;
    DECLARE v_nApplicationNo BIGINT DEFAULT IFNULL(p_nApplicationNo, 0);
    DECLARE v_nTransactionNo INT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -3 AS nSuccess, 0 AS nApplicationNo; END;
    IF NOT EXISTS (SELECT 1 FROM tblBondMaster WHERE sBondCode = p_sBondCode AND sStatus = 'A') THEN
        SELECT -1 AS nSuccess, 0 AS nApplicationNo;
        LEAVE proc;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM tblBondCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nCategory AND NOW() BETWEEN dtStartDate AND dtEndDate) THEN
        SELECT -2 AS nSuccess, 0 AS nApplicationNo;
        LEAVE proc;
    END IF;
    CALL stp_BondReadBidSeries(p_sBondCode, p_nCategory, p_sSeriesXml, v_nResult);
    IF v_nResult <> 0 THEN
        SELECT -3 AS nSuccess, 0 AS nApplicationNo;
        LEAVE proc;
    END IF;
    START TRANSACTION;
    IF v_nApplicationNo = 0 THEN
        SELECT MIN(n) INTO v_nApplicationNo FROM (
            SELECT GREATEST(r.nFromApplicationNo, IFNULL((SELECT MAX(t.nApplicationNo) + 1 FROM tblBondTransaction t WHERE t.sBondCode = r.sBondCode
                   AND t.nApplicationNo BETWEEN r.nFromApplicationNo AND r.nToApplicationNo), 0)) AS n, r.nToApplicationNo
            FROM tblBondApplicationRange r WHERE r.sBondCode = p_sBondCode AND r.sGroupId IN ('', IFNULL(p_sEnteredByGroupId, ''), IFNULL(p_sGroupId, ''))
            FOR UPDATE) f WHERE f.n <= f.nToApplicationNo;
        IF v_nApplicationNo IS NULL THEN
            ROLLBACK;
            SELECT -4 AS nSuccess, 0 AS nApplicationNo;
            LEAVE proc;
        END IF;
    END IF;
    INSERT INTO tblBondTransaction (sBondCode, nApplicationNo, nWAUserId, nClientCategory, sClientId, sGroupId, sFName, sLName, sClientTypeCode, sPAN,
        sDPId, sBeneficiaryId, sBranchCode, sBrokerCode, sSubBrokerCode, sCustodianCode, sAddress1, nPaymentMode, sPGRefNo, sChequeNo, sChequeMICRNo,
        sChequeBankBranch, dtChequeDate, nAmountToPay, nBidStatus, bManualClient, bExternalApplication, bAdminUser, sEnteredByClientId, sEnteredByGroupId)
    VALUES (p_sBondCode, v_nApplicationNo, p_nWAUserId, p_nCategory, IFNULL(p_sClientId, ''), IFNULL(p_sGroupId, ''), IFNULL(p_sFName, ''),
        IFNULL(p_sLName, ''), IFNULL(p_sClientType, ''), IFNULL(p_sPAN, ''), IFNULL(p_sDPId, ''), IFNULL(p_sBeneficiaryId, ''), IFNULL(p_sBranchCode, ''),
        IFNULL(p_sBrokerCode, ''), IFNULL(p_sSubBrokerCode, ''), IFNULL(p_sCustodianCode, ''), IFNULL(p_sAddress1, ''), p_nPaymentMode,
        IF(p_nPaymentMode = 1, IFNULL(p_sPGRefNo, ''), ''), p_sChequeNo, p_sMICR, p_sChequeBranch, IF(p_nPaymentMode = 1, NULL, p_dtChequeDate),
        ROUND(p_nTotalAmount), IF(p_nPaymentMode = 1, 2, 1), IFNULL(p_bManualClient, 0), IFNULL(p_bExternalApplication, 0), IFNULL(p_bAdminUser, 0),
        IFNULL(p_sEnteredByClientId, ''), IFNULL(p_sEnteredByGroupId, ''));
    SET v_nTransactionNo = LAST_INSERT_ID();
    INSERT INTO tblBondTransactionSeries (nTransactionNo, nSeriesID, nNoOfBonds, nTotalAmount, sBuyBackFacility)
        SELECT v_nTransactionNo, nSeriesID, nNoOfBonds, nTotalAmount, sBuyBackFacility FROM tmpBondBidSeries;
    COMMIT;
    SELECT 0 AS nSuccess, v_nApplicationNo AS nApplicationNo;
END //

-- Modifies a bond bid: its payment, amount and series (the revision goes up). T0: nSuccess 0 modified, -1 the bid is not active
-- (cancelled or rejected), -2 outside the category's bid window, -3 error (a series the category does not offer), -4 the bid went
-- out already (export), -5 no such bid
CREATE OR REPLACE PROCEDURE stp_BondUpdateTransaction(IN p_nApplicationNo BIGINT, IN p_sBondCode VARCHAR(15), IN p_nPaymentMode INT,
    IN p_sPGRefNo VARCHAR(30), IN p_sChequeNo VARCHAR(16), IN p_sMICR VARCHAR(15), IN p_sChequeBranch VARCHAR(100), IN p_nTotalAmount DOUBLE,
    IN p_dtChequeDate DATETIME, IN p_sEnteredByClientId VARCHAR(20), IN p_sEnteredByGroupId VARCHAR(20), IN p_bAdminUser TINYINT(1), IN p_sSeriesXml TEXT)
proc: BEGIN
    DECLARE v_nTransactionNo INT;
    DECLARE v_nCategory INT;
    DECLARE v_nBidStatus INT;
    DECLARE v_sExportStatus CHAR(1);
    DECLARE v_nResult INT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -3 AS nSuccess; END;
    SELECT nTransactionNo, nClientCategory, nBidStatus, sExportStatus INTO v_nTransactionNo, v_nCategory, v_nBidStatus, v_sExportStatus
    FROM tblBondTransaction WHERE sBondCode = p_sBondCode AND nApplicationNo = p_nApplicationNo;
    IF v_nTransactionNo IS NULL THEN
        SELECT -5 AS nSuccess;
    ELSEIF v_nBidStatus IN (3, 4) THEN
        SELECT -1 AS nSuccess;
    ELSEIF v_sExportStatus = 'Y' THEN
        SELECT -4 AS nSuccess;
    ELSEIF NOT EXISTS (SELECT 1 FROM tblBondCategory WHERE sBondCode = p_sBondCode AND nAppCategoryCode = v_nCategory AND NOW() BETWEEN dtStartDate AND dtEndDate) THEN
        SELECT -2 AS nSuccess;
    ELSE
        CALL stp_BondReadBidSeries(p_sBondCode, v_nCategory, p_sSeriesXml, v_nResult);
        IF v_nResult <> 0 THEN
            SELECT -3 AS nSuccess;
            LEAVE proc;
        END IF;
        START TRANSACTION;
        UPDATE tblBondTransaction SET nPaymentMode = p_nPaymentMode, sPGRefNo = IF(p_nPaymentMode = 1, IFNULL(p_sPGRefNo, ''), ''),
            sChequeNo = p_sChequeNo, sChequeMICRNo = p_sMICR, sChequeBankBranch = p_sChequeBranch, dtChequeDate = IF(p_nPaymentMode = 1, NULL, p_dtChequeDate),
            nAmountToPay = ROUND(p_nTotalAmount), nRevisionNo = nRevisionNo + 1, nBidStatus = IF(p_nPaymentMode = 1, 2, 1),
            sEnteredByClientId = IFNULL(p_sEnteredByClientId, sEnteredByClientId), sEnteredByGroupId = IFNULL(p_sEnteredByGroupId, sEnteredByGroupId),
            bAdminUser = IFNULL(p_bAdminUser, 0), dtModifiedDate = NOW()
        WHERE nTransactionNo = v_nTransactionNo;
        DELETE FROM tblBondTransactionSeries WHERE nTransactionNo = v_nTransactionNo;
        INSERT INTO tblBondTransactionSeries (nTransactionNo, nSeriesID, nNoOfBonds, nTotalAmount, sBuyBackFacility, nRevisionNo)
            SELECT v_nTransactionNo, b.nSeriesID, b.nNoOfBonds, b.nTotalAmount, b.sBuyBackFacility, t.nRevisionNo
            FROM tmpBondBidSeries b JOIN tblBondTransaction t ON t.nTransactionNo = v_nTransactionNo;
        COMMIT;
        SELECT 0 AS nSuccess;
    END IF;
END //

-- One bond bid: T0 the bid, T1 its client, T2 its series
CREATE OR REPLACE PROCEDURE stp_BondGetBidDetails(IN p_sApplicationNo VARCHAR(20), IN p_sBondCode VARCHAR(15))
BEGIN
    SELECT t.nTransactionNo, t.nApplicationNo, t.sBondCode, t.nPaymentMode, t.sPGRefNo AS nPGRefNo, t.sChequeNo, t.sChequeMICRNo, t.dtChequeDate,
        t.sChequeBankBranch, t.sChequeBankBranch1, t.nAmountToPay, t.nRevisionNo, t.sBidStatus, t.nBidStatus, t.sBeneficiaryId, '' AS sRemark,
        t.sDPId, t.sDPName, t.sDPType, t.sClientTypeCode, t.nClientCategory, t.bManualClient, t.bExternalApplication, t.sExportStatus, t.dtBidDate
    FROM vwBondTransaction t WHERE t.sBondCode = p_sBondCode AND CAST(t.nApplicationNo AS CHAR) = p_sApplicationNo;
    SELECT t.sClientId AS sLoginUserId, t.sGroupId AS sLoginGroupId, t.nWAUserId, t.sFName, t.sLName, t.sBrokerCode, t.sAddress1,
        IFNULL(c.sAddress2, '') AS sAddress2, IFNULL(c.sAddress3, '') AS sAddress3, t.sSubBrokerCode, t.sCustodianCode, IFNULL(c.bODINUser, 0) AS bODINUser, t.sPAN
    FROM tblBondTransaction t LEFT JOIN tblWAClientMaster c ON c.nWAUserId = t.nWAUserId
    WHERE t.sBondCode = p_sBondCode AND CAST(t.nApplicationNo AS CHAR) = p_sApplicationNo;
    SELECT ts.nSeriesID, ts.nTotalAmount, ts.nRevisionNo, ts.sBuyBackFacility, ts.nNoOfBonds, s.sSeriesName, s.nFaceValue
    FROM tblBondTransaction t JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    WHERE t.sBondCode = p_sBondCode AND CAST(t.nApplicationNo AS CHAR) = p_sApplicationNo ORDER BY ts.nSeriesID;
END //

-- Cancels bond bids, given as "bond code|application no." comma-separated. A client cancels only its own bids; a bid cancelled,
-- rejected or gone out in an export stays. T0: a row a bid given, nSuccess 1 cancelled, 0 not, with what a fund release needs
CREATE OR REPLACE PROCEDURE stp_BondDeleteTransaction(IN p_sCancelBond TEXT, IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_bAdminUser TINYINT(1))
BEGIN
    DECLARE v_i INT DEFAULT 1;
    DECLARE v_sEntry VARCHAR(100);
    DECLARE v_nCount INT DEFAULT IF(IFNULL(p_sCancelBond, '') = '', 0, CHAR_LENGTH(p_sCancelBond) - CHAR_LENGTH(REPLACE(p_sCancelBond, ',', '')) + 1);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondCancel (sBondCode VARCHAR(15), nApplicationNo BIGINT, nSuccess INT, nPaymentMode INT,
        sClientId VARCHAR(20), sGroupId VARCHAR(20), nPGRefNo VARCHAR(30), sMessage VARCHAR(100));
    WHILE v_i <= v_nCount DO
        SET v_sEntry = fnIPOField(p_sCancelBond, ',', v_i);
        INSERT INTO tmpBondCancel
        SELECT fnIPOField(v_sEntry, '|', 1), CAST(fnIPOField(v_sEntry, '|', 2) AS SIGNED), 0, t.nPaymentMode, t.sClientId, t.sGroupId, t.sPGRefNo,
            CASE WHEN t.nTransactionNo IS NULL THEN 'Bid not found'
                 WHEN t.nBidStatus IN (3, 4) THEN 'Bid is not active'
                 WHEN t.sExportStatus = 'Y' THEN 'Bid already exported'
                 WHEN IFNULL(p_bAdminUser, 0) = 0 AND NOT (t.sClientId = p_sLoginUserId AND t.sGroupId = IFNULL(p_sLoginGroupId, '')) THEN 'Bid of another client'
                 ELSE '' END
        FROM (SELECT 1) d LEFT JOIN tblBondTransaction t ON t.sBondCode = fnIPOField(v_sEntry, '|', 1)
            AND CAST(t.nApplicationNo AS CHAR) = fnIPOField(v_sEntry, '|', 2);
        SET v_i = v_i + 1;
    END WHILE;
    UPDATE tmpBondCancel SET nSuccess = 1 WHERE sMessage = '';
    UPDATE tblBondTransaction t JOIN tmpBondCancel c ON c.sBondCode = t.sBondCode AND c.nApplicationNo = t.nApplicationNo AND c.nSuccess = 1
    SET t.nBidStatus = 3, t.dtModifiedDate = NOW();
    SELECT * FROM tmpBondCancel;
    DROP TEMPORARY TABLE tmpBondCancel;
END //

-- ===== Order book, confirmed orders (J53) =====

-- The bids of a bond, one row a series of a bid. Status: P, CF, C, REJ or 1-4; dates on the bid date; bClientCategory: the bids
-- of the session's client only; retail 1: registered clients' bids, 2: walk-in bids; sub-broker flag 1: the sub-broker's bids;
-- application no.; bClient: the bids of the client (id and group) given. Amounts in rupees (nAmountToPay the bid's, nTotalAmount
-- the series'). Each NULL or '' = not given
CREATE OR REPLACE PROCEDURE stp_BondGetTransactionBook(IN p_sBondCode VARCHAR(15), IN p_sStatus VARCHAR(5), IN p_sFromDate VARCHAR(50),
    IN p_sToDate VARCHAR(50), IN p_bClientCategory TINYINT(1), IN p_sUserID VARCHAR(20), IN p_sGroupID VARCHAR(20), IN p_nRetailClient INT,
    IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20), IN p_sClientId VARCHAR(20),
    IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1))
    SELECT t.nTransactionNo, t.sBondCode, t.sBondName, t.nApplicationNo, t.sGroupId AS GroupID, t.sClientId AS ClientId,
        TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS ClientName, CAST(t.nAmountToPay / 100 AS DECIMAL(20,2)) AS nAmountToPay, t.sClientTypeCode, t.sPAN AS PanNo,
        t.sDPId, t.sDPName, t.sBeneficiaryId, t.sChequeBankBranch, t.sChequeNo, DATE_FORMAT(t.dtChequeDate, '%d/%m/%Y') AS dtChequeDate,
        ts.nSeriesID, s.sSeriesName, ts.nNoOfBonds, CAST(ts.nTotalAmount / 100 AS DECIMAL(20,2)) AS nTotalAmount, t.sBidStatus, t.nBidStatus, t.nPaymentMode,
        t.sPGRefNo, t.sSubBrokerCode AS SubBrokerCode, t.bManualClient, t.nClientCategory, t.sAppCategoryName, t.nRevisionNo, t.sExportStatus, t.dtBidDate
    FROM vwBondTransaction t JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    WHERE (IFNULL(p_sBondCode, '') = '' OR t.sBondCode = p_sBondCode)
      AND (IFNULL(p_sStatus, '') = '' OR p_sStatus IN (t.sBidStatus, CAST(t.nBidStatus AS CHAR)))
      AND (fnBondToDateTime(p_sFromDate) IS NULL OR DATE(t.dtBidDate) >= DATE(fnBondToDateTime(p_sFromDate)))
      AND (fnBondToDateTime(p_sToDate) IS NULL OR DATE(t.dtBidDate) <= DATE(fnBondToDateTime(p_sToDate)))
      AND (IFNULL(p_bClientCategory, 0) = 0 OR (t.sClientId = p_sUserID AND t.sGroupId = IFNULL(p_sGroupID, '')))
      AND (IFNULL(p_nRetailClient, 0) NOT IN (1, 2) OR t.bManualClient = p_nRetailClient - 1)
      AND (IFNULL(p_nSubBrokFlag, 0) <> 1 OR t.sSubBrokerCode IN (IFNULL(p_sSubBrokerCode, ''), IFNULL(p_sSubBrokerId, '')))
      AND (IFNULL(p_sApplnNo, '') = '' OR CAST(t.nApplicationNo AS CHAR) = p_sApplnNo)
      AND (IFNULL(p_bClient, 0) = 0 OR ((IFNULL(p_sClientId, '') = '' OR t.sClientId = p_sClientId)
                                         AND (IFNULL(p_sClientGroupId, '') = '' OR t.sGroupId = p_sClientGroupId)))
    ORDER BY t.sBondCode, t.nApplicationNo, ts.nSeriesID //

-- The confirmed bids of a bond, one row a series of a bid, as the confirmed-bids file writes them (filters as the order book;
-- bRetailClient: registered clients' bids only). Amounts in rupees
CREATE OR REPLACE PROCEDURE stp_GetConfirmedOrders(IN p_sBondCode VARCHAR(15), IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50),
    IN p_bClientCategory TINYINT(1), IN p_sUserID VARCHAR(20), IN p_sGroupID VARCHAR(20), IN p_bRetailClient TINYINT(1), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1))
    SELECT t.nTransactionNo, t.sBondCode, t.sBrokerCode AS BrokerCode, t.sSubBrokerCode AS SubBrokerCode, t.nApplicationNo AS ApplicationNo,
        TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS FirstApplicantName, '' AS DateofBirth, '' AS GuardianName,
        TRIM(CONCAT_WS(' ', t.sAddress1, c.sAddress2, c.sAddress3)) AS ApplicantAddress, '' AS ApplicantPincode,
        IFNULL(c.bMobileNo, X'') AS ApplicantMobileNo, IFNULL(c.bEmailId, X'') AS Email, '' AS SecondApplicantName, '' AS ThirdApplicantName,
        t.sPAN AS PANofFirstApplicant, '' AS PANofSecondApplicant, '' AS PANofThirdApplicant, t.sAppCategoryName AS Category,
        t.sClientTypeCode AS SubCategory, 'DEMAT' AS DematPhysical, t.sDPType AS NSDLCDSL, CONCAT(t.sDPId, t.sBeneficiaryId) AS BeneficiaryAccountNo,
        '' AS NameoftheNominee, '' AS GurdianNameifNomineeisMinor, IFNULL(t.sChequeBankBranch, '') AS BankName, IFNULL(t.sChequeMICRNo, '') AS MICR,
        IFNULL(t.sChequeAccountNo, '') AS AccountNumber, '' AS IFSC, ts.sBuyBackFacility AS SeriesWiseBuyBack, s.sSeriesName, s.nFaceValue AS IssuePriceforSeries,
        ts.nNoOfBonds AS NoofSerieswisebondsApplied, CAST(ts.nTotalAmount / 100 AS DECIMAL(20,2)) AS AmountPayableSeries,
        (SELECT SUM(x.nNoOfBonds) FROM tblBondTransactionSeries x WHERE x.nTransactionNo = t.nTransactionNo) AS TotalBonds,
        CAST(t.nAmountToPay / 100 AS DECIMAL(20,2)) AS TotalAmountPayable, fnIPOAmountInWords(t.nAmountToPay) AS TotalPayableAmountinWords, IF(t.nPaymentMode = 2, 'CHEQUE', 'ONLINE') AS ChequeASBA,
        IFNULL(t.sChequeAccountNo, '') AS BankAccno, '' AS ASBAHoldersName, '' AS ASBABankName, '' AS ASBABranchName,
        IFNULL(t.sChequeNo, '') AS ChequeorDraftNo, IFNULL(DATE_FORMAT(t.dtChequeDate, '%d/%m/%Y'), '') AS ChequeDated,
        TRIM(CONCAT_WS(' - ', t.sChequeBankBranch, t.sChequeBankBranch1)) AS ChequeBankBranch, DATE_FORMAT(t.dtBidDate, '%d/%m/%Y') AS Date,
        t.sExportStatus AS ExportStatus
    FROM vwBondTransaction t JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    LEFT JOIN tblWAClientMaster c ON c.nWAUserId = t.nWAUserId
    WHERE t.nBidStatus = 2 AND (IFNULL(p_sBondCode, '') = '' OR t.sBondCode = p_sBondCode)
      AND (fnBondToDateTime(p_sFromDate) IS NULL OR DATE(t.dtBidDate) >= DATE(fnBondToDateTime(p_sFromDate)))
      AND (fnBondToDateTime(p_sToDate) IS NULL OR DATE(t.dtBidDate) <= DATE(fnBondToDateTime(p_sToDate)))
      AND (IFNULL(p_bClientCategory, 0) = 0 OR (t.sClientId = p_sUserID AND t.sGroupId = IFNULL(p_sGroupID, '')))
      AND (IFNULL(p_bRetailClient, 0) = 0 OR t.bManualClient = 0)
      AND (IFNULL(p_sApplnNo, '') = '' OR CAST(t.nApplicationNo AS CHAR) = p_sApplnNo)
      AND (IFNULL(p_bClient, 0) = 0 OR ((IFNULL(p_sClientId, '') = '' OR t.sClientId = p_sClientId)
                                         AND (IFNULL(p_sClientGroupId, '') = '' OR t.sGroupId = p_sClientGroupId)))
    ORDER BY t.sBondCode, t.nApplicationNo, ts.nSeriesID //

-- Marks bids (transaction numbers, comma-separated) as gone out in a confirmed-orders file
CREATE OR REPLACE PROCEDURE stp_UpdateConfirmedOrdersStatus(IN p_sTranID TEXT)
    UPDATE tblBondTransaction SET sExportStatus = 'Y' WHERE FIND_IN_SET(CAST(nTransactionNo AS CHAR), REPLACE(IFNULL(p_sTranID, ''), ' ', '')) //

-- ===== Bond PG bids' cheque details (J54) =====

-- The PG bids (not cancelled or rejected) of a bond with their cheque details; application no. 0/NULL = all,
-- isClient = only the client's own bids, dates on the bid date, export status; each NULL or '' = not given
CREATE OR REPLACE PROCEDURE stp_BondGetPGChequeList(IN p_sBondCode VARCHAR(15), IN p_nApplicationNo BIGINT, IN p_bIsClient TINYINT(1),
    IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50), IN p_sExportStatus CHAR(1))
    SELECT nTransactionNo, sBondCode, nApplicationNo, sClientId, sGroupId, nAmountToPay, sPGRefNo, nBidStatus, sExportStatus, dtBidDate,
           sChequeNo, sChequeBankId, sChequeBankBranch, sChequeBankBranch1, dtChequeDate, sChequeMICRNo, sChequeAccountNo
    FROM tblBondTransaction
    WHERE nPaymentMode = 1 AND nBidStatus NOT IN (3, 4)
      AND (IFNULL(p_sBondCode, '') = '' OR sBondCode = p_sBondCode)
      AND (IFNULL(p_nApplicationNo, 0) = 0 OR nApplicationNo = p_nApplicationNo)
      AND (IFNULL(p_bIsClient, 0) = 0 OR (sClientId = p_sClientId AND sGroupId = p_sGroupId))
      AND (fnBondToDateTime(p_sFromDate) IS NULL OR DATE(dtBidDate) >= DATE(fnBondToDateTime(p_sFromDate)))
      AND (fnBondToDateTime(p_sToDate) IS NULL OR DATE(dtBidDate) <= DATE(fnBondToDateTime(p_sToDate)))
      AND (IFNULL(p_sExportStatus, '') = '' OR sExportStatus = p_sExportStatus)
    ORDER BY sBondCode, nApplicationNo //

-- Writes one cheque into each bond PG bid of the XML rows (<any><sBondCode/><nApplicationNo/><sChequeNo/></any>...): the row's cheque
-- number, else the next one of the series. The bank is the name given, else the bank id. T0: a row a bid, nSuccess 0 when the bid is
-- no PG bid, the number lies outside the series or another bid of the bond has it from that bank
CREATE OR REPLACE PROCEDURE stp_BondUpdatePGChequeDetails(IN p_sPGChequeInfo TEXT, IN p_sBankId VARCHAR(20), IN p_sFromSeries VARCHAR(10),
    IN p_sToSeries VARCHAR(10), IN p_sMICRCode VARCHAR(15), IN p_dtChequeDate DATETIME, IN p_sAccountNo VARCHAR(30),
    IN p_sBankName VARCHAR(100), IN p_sBankBranch VARCHAR(40))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_nCount INT DEFAULT ExtractValue(p_sPGChequeInfo, 'count(/*)');
    DECLARE v_nNext BIGINT DEFAULT IFNULL(NULLIF(p_sFromSeries, ''), 0);
    DECLARE v_sBank VARCHAR(100) DEFAULT IFNULL(p_sBankName, p_sBankId);
    DECLARE v_sBondCode VARCHAR(15);
    DECLARE v_nApplicationNo BIGINT;
    DECLARE v_sChequeNo VARCHAR(10);
    DECLARE v_sMessage VARCHAR(100);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondPGChequeResult (nApplicationNo BIGINT, sBondCode VARCHAR(15), sChequeNo VARCHAR(10), nSuccess INT, sMessage VARCHAR(100));
    WHILE i <= v_nCount DO
        SET v_sBondCode = ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/sBondCode'));
        SET v_nApplicationNo = ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/nApplicationNo'));
        SET v_sChequeNo = NULLIF(ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/sChequeNo')), '');
        IF v_sChequeNo IS NULL THEN
            SET v_sChequeNo = LPAD(v_nNext, 6, '0');
            SET v_nNext = v_nNext + 1;
        END IF;
        SET v_sMessage = CASE
            WHEN NOT EXISTS (SELECT 1 FROM tblBondTransaction WHERE sBondCode = v_sBondCode AND nApplicationNo = v_nApplicationNo
                             AND nPaymentMode = 1 AND nBidStatus NOT IN (3, 4)) THEN 'No PG bid of this application number'
            WHEN IFNULL(p_sFromSeries, '') <> '' AND CAST(v_sChequeNo AS UNSIGNED) < CAST(p_sFromSeries AS UNSIGNED) THEN 'Cheque number outside the series'
            WHEN IFNULL(p_sToSeries, '') <> '' AND CAST(v_sChequeNo AS UNSIGNED) > CAST(p_sToSeries AS UNSIGNED) THEN 'Cheque number outside the series'
            WHEN EXISTS (SELECT 1 FROM tblBondTransaction WHERE sBondCode = v_sBondCode AND nApplicationNo <> v_nApplicationNo
                         AND sChequeBankBranch = v_sBank AND sChequeNo = v_sChequeNo AND nBidStatus NOT IN (3, 4)) THEN 'Cheque number already used'
            ELSE NULL END;
        IF v_sMessage IS NULL THEN
            UPDATE tblBondTransaction SET sChequeNo = v_sChequeNo, sChequeBankId = p_sBankId, sChequeBankBranch = v_sBank,
                sChequeBankBranch1 = p_sBankBranch, dtChequeDate = p_dtChequeDate, sChequeMICRNo = p_sMICRCode, sChequeAccountNo = p_sAccountNo
            WHERE sBondCode = v_sBondCode AND nApplicationNo = v_nApplicationNo;
        END IF;
        INSERT INTO tmpBondPGChequeResult VALUES (v_nApplicationNo, v_sBondCode, v_sChequeNo, IF(v_sMessage IS NULL, 1, 0), IFNULL(v_sMessage, ''));
        SET i = i + 1;
    END WHILE;
    SELECT nApplicationNo, sBondCode, sChequeNo, nSuccess, sMessage FROM tmpBondPGChequeResult;
    DROP TEMPORARY TABLE tmpBondPGChequeResult;
END //

DELIMITER ;
