-- IPO master: offers, offer categories, exchanges, banks, application ranges, cheque ranges, cheque favour (J9-J18).
-- Prices and amounts of the master are in rupees; prices of bids are in paise.

-- Exchanges; the ids follow the listing codes of the offer master (1 NSE, 3 BSE, 4 listed on both)
CREATE TABLE tblIPOExchangeMaster (
    nExchangeID   INT          NOT NULL PRIMARY KEY,
    sExchangeName VARCHAR(20)  NOT NULL UNIQUE,
    sExchangeDesc VARCHAR(100) NOT NULL DEFAULT ''
);
INSERT INTO tblIPOExchangeMaster VALUES (1, 'NSE', 'National Stock Exchange of India'), (3, 'BSE', 'BSE Limited');

-- Offer types (nOfferType of the offer)
CREATE TABLE tblIPOOfferTypeMaster (
    nOfferType     INT          NOT NULL PRIMARY KEY,
    sOfferTypeName VARCHAR(20)  NOT NULL,
    sOfferTypeDesc VARCHAR(100) NOT NULL DEFAULT ''
);
INSERT INTO tblIPOOfferTypeMaster VALUES (1, 'IPO', 'Initial Public Offer'), (2, 'FPO', 'Follow-on Public Offer'),
    (3, 'OFS', 'Offer For Sale'), (4, 'INVIT', 'Infrastructure Investment Trust'), (5, 'REIT', 'Real Estate Investment Trust'),
    (6, 'RIGHTS', 'Rights Issue');

-- Payment modes of a bid (nPaymentMode)
CREATE TABLE tblIPOPaymentModeMaster (
    nPaymentMode     INT         NOT NULL PRIMARY KEY,
    sPaymentModeName VARCHAR(20) NOT NULL
);
INSERT INTO tblIPOPaymentModeMaster VALUES (1, 'ONLINE'), (2, 'CHEQUE'), (3, 'ASBA'), (4, 'UPI');

-- Application (investor) categories; sAppRangeCode is the letter of the category in the application-range details
CREATE TABLE tblIPOAppCategoryMaster (
    nAppCategoryCode INT          NOT NULL PRIMARY KEY,
    sAppShortDesc    VARCHAR(10)  NOT NULL,
    sAppCategoryDesc VARCHAR(100) NOT NULL,
    sAppRangeCode    CHAR(1)      NOT NULL
);
INSERT INTO tblIPOAppCategoryMaster VALUES (1, 'RETAIL', 'Retail', 'R'), (2, 'NIB', 'Non Institutional Bidder', 'N'),
    (3, 'QIB', 'Qualified Institutional Buyer', 'Q'), (4, 'EMP', 'Employee', 'E'), (5, 'SHA', 'Shareholder', 'S'),
    (6, 'POL', 'Policyholder', 'P'), (99, 'NC', 'Non Customer', 'C');

-- Collection banks (sStatus '1' = active)
CREATE TABLE tblIPOBankMaster (
    sBankId   VARCHAR(20)  NOT NULL PRIMARY KEY,
    sBankName VARCHAR(100) NOT NULL,
    sStatus   CHAR(1)      NOT NULL DEFAULT '1'
);
INSERT INTO tblIPOBankMaster (sBankId, sBankName) VALUES ('HDFC', 'HDFC BANK'), ('ICIC', 'ICICI BANK'), ('SBIN', 'STATE BANK OF INDIA'),
    ('UTIB', 'AXIS BANK'), ('KKBK', 'KOTAK MAHINDRA BANK');

-- The offer (IPO, FPO, OFS...). nIPOType 1 book building, 2 fixed price; nType 1 mainboard, 2 SME; sStatus 'A' active, 'I' inactive;
-- nListing 1 NSE, 3 BSE, 4 both; nBidPrefExchange the exchange that bids go to first
CREATE TABLE tblIPOMaster (
    sIPOCode                VARCHAR(15)   NOT NULL PRIMARY KEY,
    sIPOName                VARCHAR(100)  NOT NULL,
    nOfferType              INT           NOT NULL DEFAULT 1,
    nIPOType                INT           NOT NULL DEFAULT 1,
    nType                   INT           NOT NULL DEFAULT 1,
    sStatus                 VARCHAR(5)    NOT NULL DEFAULT 'A',
    sSeries                 VARCHAR(5)    NOT NULL DEFAULT '',
    nFaceValueRs            DECIMAL(18,2) NOT NULL DEFAULT 0,
    nTickSize               DECIMAL(18,2) NOT NULL DEFAULT 0,
    nMarketLotBidQty        INT           NOT NULL DEFAULT 0,
    nMinimumLotBidQty       INT           NOT NULL DEFAULT 0,
    nTotalIssueQty          BIGINT        NOT NULL DEFAULT 0,
    nTotalPublicIssue       DECIMAL(20,2) NOT NULL DEFAULT 0,
    nAllocMethod            INT           NOT NULL DEFAULT 0,
    nRegistrarID            INT           NOT NULL DEFAULT 0,
    nIPORating              VARCHAR(20)   NOT NULL DEFAULT '',
    sRatingAgency           VARCHAR(100)  NOT NULL DEFAULT '',
    sLeadManager            VARCHAR(500)  NOT NULL DEFAULT '',
    sProspecteusLink        VARCHAR(500)  NOT NULL DEFAULT '',
    sRTALink                VARCHAR(500)  NOT NULL DEFAULT '',
    sClientType             VARCHAR(500)  NOT NULL DEFAULT '',
    sPyableAmtFlag          VARCHAR(5)    NOT NULL DEFAULT '',
    nAppCategoryFlag        INT           NOT NULL DEFAULT 0,
    nExternalApplnAllwdFlag INT           NOT NULL DEFAULT 0,
    nWalkinBidAllowedFlag   INT           NOT NULL DEFAULT 0,
    nMinPrice               DECIMAL(18,2) NULL,
    nMaxPrice               DECIMAL(18,2) NULL,
    dtFirstDate             DATETIME      NOT NULL,
    dtLastDate              DATETIME      NOT NULL,
    dtDailyStartTime        VARCHAR(10)   NOT NULL DEFAULT '',
    dtDailyEndTime          VARCHAR(10)   NOT NULL DEFAULT '',
    sBrokerReco             VARCHAR(50)   NULL,
    nBidPrefExchange        INT           NULL,
    sISINName               VARCHAR(20)   NOT NULL DEFAULT '',
    nGenerateManualAppNo    INT           NOT NULL DEFAULT 0,
    nListing                INT           NOT NULL DEFAULT 0,
    bPreApplyAllow          TINYINT(1)    NOT NULL DEFAULT 0,
    sModifiedBy             VARCHAR(50)   NOT NULL DEFAULT '',
    dtModifiedDate          DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The exchanges of an offer with its symbol there
CREATE TABLE tblIPOExchange (
    sIPOCode      VARCHAR(15) NOT NULL,
    nExchangeID   INT         NOT NULL,
    sExchangeCode VARCHAR(20) NOT NULL,
    PRIMARY KEY (sIPOCode, nExchangeID)
);

-- The collection banks of an offer
CREATE TABLE tblIPOBank (
    sIPOCode VARCHAR(15) NOT NULL,
    sBankId  VARCHAR(20) NOT NULL,
    PRIMARY KEY (sIPOCode, sBankId)
);

-- Application-number ranges of an offer per category (and per group when sGroupId is not empty)
CREATE TABLE tblIPOApplicationRange (
    nRangeId           INT AUTO_INCREMENT PRIMARY KEY,
    sIPOCode           VARCHAR(15) NOT NULL,
    nAppCategoryCode   INT         NOT NULL,
    nFromApplicationNo BIGINT      NOT NULL,
    nToApplicationNo   BIGINT      NOT NULL,
    sGroupId           VARCHAR(20) NOT NULL DEFAULT '',
    KEY (sIPOCode)
);

-- Cheque-number ranges (cheque books) of an offer per drawee bank
CREATE TABLE tblIPOChequeRange (
    nRangeId      INT AUTO_INCREMENT PRIMARY KEY,
    sIPOCode      VARCHAR(15)  NOT NULL,
    sBankName     VARCHAR(100) NOT NULL,
    nFromChequeNo INT          NOT NULL,
    nToChequeNo   INT          NOT NULL,
    KEY (sIPOCode)
);

-- In whose favour the cheques of an offer are drawn, by period
CREATE TABLE tblIPOChequeInFavour (
    nFavourId   INT AUTO_INCREMENT PRIMARY KEY,
    sIPOCode    VARCHAR(15)  NOT NULL,
    dtStartDate DATETIME     NOT NULL,
    dtEndDate   DATETIME     NOT NULL,
    sFavouring  VARCHAR(200) NOT NULL,
    sBranchCode VARCHAR(20)  NOT NULL DEFAULT '',
    KEY (sIPOCode)
);

-- The bid rules of an offer per application category (nMinPrice floor, nMaxPrice cap; flags 3 = not allowed)
CREATE TABLE tblIPOCategoryDetails (
    sIPOCode                VARCHAR(15)   NOT NULL,
    nAppCategoryCode        INT           NOT NULL,
    dtStartDate             DATETIME      NOT NULL,
    dtEndDate               DATETIME      NOT NULL,
    sMinMarginFlag          VARCHAR(5)    NOT NULL DEFAULT '0',
    sDiscountFlag           VARCHAR(5)    NOT NULL DEFAULT '0',
    nMinPrice               DECIMAL(18,2) NOT NULL DEFAULT 0,
    nMaxPrice               DECIMAL(18,2) NOT NULL DEFAULT 0,
    nMinAmt                 DECIMAL(20,2) NOT NULL DEFAULT 0,
    nMaxAmt                 DECIMAL(20,2) NOT NULL DEFAULT 0,
    nMinMargin              DECIMAL(18,2) NOT NULL DEFAULT 0,
    nMaxBidQtyInLots        INT           NOT NULL DEFAULT 0,
    nDiscount               DECIMAL(18,2) NOT NULL DEFAULT 0,
    nBidModifyFlag          INT           NOT NULL DEFAULT 0,
    nPriceModifyFlag        INT           NOT NULL DEFAULT 0,
    nBidQtyModifyFlag       INT           NOT NULL DEFAULT 0,
    bBidManualFlag          TINYINT(1)    NOT NULL DEFAULT 0,
    bBidCutOffFlag          TINYINT(1)    NOT NULL DEFAULT 0,
    nBidPartialFlag         TINYINT(1)    NOT NULL DEFAULT 0,
    nPartialPriceRs         DECIMAL(18,2) NOT NULL DEFAULT 0,
    nBidCancellation        INT           NOT NULL DEFAULT 0,
    nDiscloseFloorPrice     INT           NOT NULL DEFAULT 0,
    nDiscloseCapPrice       INT           NOT NULL DEFAULT 0,
    nDiscloseMinAmt         INT           NOT NULL DEFAULT 0,
    nDiscloseMaxAmt         INT           NOT NULL DEFAULT 0,
    nProOrderAllowed        INT           NOT NULL DEFAULT 0,
    nBidModifyFlagWalkin    INT           NOT NULL DEFAULT 0,
    nBidQtyModifyFlagWalkin INT           NOT NULL DEFAULT 0,
    nPriceModifyFlagWalkin  INT           NOT NULL DEFAULT 0,
    nWalkinModifyAllowed    INT           NOT NULL DEFAULT 0,
    nWalkinRevisionAllowed  INT           NOT NULL DEFAULT 0,
    sModifiedBy             VARCHAR(50)   NOT NULL DEFAULT '',
    dtModifiedDate          DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (sIPOCode, nAppCategoryCode)
);


DELIMITER //

-- A date (and time) given as text: dd-MMM-yyyy [HH:mm[:ss]], yyyy-MM-dd [HH:mm[:ss]] or MM/dd/yyyy [hh:mm:ss AM|HH:mm[:ss]]; NULL when empty or unreadable
CREATE OR REPLACE FUNCTION fnIPOToDateTime(p_sDate VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
BEGIN
    DECLARE v_s VARCHAR(50) DEFAULT NULLIF(TRIM(p_sDate), '');
    RETURN COALESCE(STR_TO_DATE(v_s, '%d-%b-%Y %H:%i:%s'), STR_TO_DATE(v_s, '%Y-%m-%d %H:%i:%s'),
                    STR_TO_DATE(v_s, '%m/%d/%Y %h:%i:%s %p'), STR_TO_DATE(v_s, '%m/%d/%Y %H:%i:%s'));
END //

-- Field n (from 1) of a separated list, trimmed; NULL past the last field
CREATE OR REPLACE FUNCTION fnIPOField(p_sList TEXT, p_sSep CHAR(1), p_nField INT) RETURNS VARCHAR(500) DETERMINISTIC
    RETURN IF(p_nField > CHAR_LENGTH(p_sList) - CHAR_LENGTH(REPLACE(p_sList, p_sSep, '')) + 1, NULL,
              TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_sList, p_sSep, p_nField), p_sSep, -1))) //

-- The category code that a range letter (R, N, Q, E...), short name (RETAIL, NIB...) or code names; NULL when none
CREATE OR REPLACE FUNCTION fnIPOCategoryCode(p_sCategory VARCHAR(20)) RETURNS INT READS SQL DATA
    RETURN (SELECT nAppCategoryCode FROM tblIPOAppCategoryMaster
            WHERE sAppRangeCode = p_sCategory OR sAppShortDesc = p_sCategory OR CAST(nAppCategoryCode AS CHAR) = p_sCategory LIMIT 1) //

-- Replaces one kind of detail rows of an offer from its '#'-separated batches of ','-separated fields
-- (NULL or empty details: left as they are). Batches that cannot be saved go to tmpIPODetailErrors. Kinds:
--   X exchanges "exchange id or name,symbol"; B banks "bank id or name"; F cheque favour "start date,end date,favouring,branch code";
--   C cheque ranges "bank name,from no,to no"; A application ranges "category letter or code,from no,to no[,group id]",
--   or "from no,to no[,group id]" when p_nCategory names the category (then only that category's ranges are replaced)
CREATE OR REPLACE PROCEDURE stp_IPOSaveDetails(IN p_sIPOCode VARCHAR(15), IN p_sKind CHAR(1), IN p_sDetails TEXT, IN p_nCategory INT)
BEGIN
    DECLARE v_nBatches INT;
    DECLARE v_i INT DEFAULT 0;
    DECLARE v_nOffset INT;
    DECLARE v_nCategory INT;
    DECLARE v_nFrom BIGINT;
    DECLARE v_nTo BIGINT;
    DECLARE v_sBatch, v_sError, v_sGroup VARCHAR(500);
    DECLARE v_sKey VARCHAR(100);
    IF IFNULL(p_sDetails, '') <> '' THEN
        CASE p_sKind
            WHEN 'X' THEN DELETE FROM tblIPOExchange WHERE sIPOCode = p_sIPOCode;
            WHEN 'B' THEN DELETE FROM tblIPOBank WHERE sIPOCode = p_sIPOCode;
            WHEN 'F' THEN DELETE FROM tblIPOChequeInFavour WHERE sIPOCode = p_sIPOCode;
            WHEN 'C' THEN DELETE FROM tblIPOChequeRange WHERE sIPOCode = p_sIPOCode;
            ELSE DELETE FROM tblIPOApplicationRange WHERE sIPOCode = p_sIPOCode AND (p_nCategory IS NULL OR nAppCategoryCode = p_nCategory);
        END CASE;
        SET v_nBatches = CHAR_LENGTH(p_sDetails) - CHAR_LENGTH(REPLACE(p_sDetails, '#', '')) + 1;
        WHILE v_i < v_nBatches DO
            SET v_i = v_i + 1, v_sError = NULL, v_sBatch = fnIPOField(p_sDetails, '#', v_i);
            IF v_sBatch <> '' THEN
                SET v_sKey = fnIPOField(v_sBatch, ',', 1);
                IF p_sKind = 'X' THEN
                    SET v_nCategory = (SELECT nExchangeID FROM tblIPOExchangeMaster WHERE CAST(nExchangeID AS CHAR) = v_sKey OR sExchangeName = v_sKey);
                    IF v_nCategory IS NULL OR IFNULL(fnIPOField(v_sBatch, ',', 2), '') = '' THEN
                        SET v_sError = 'Unknown exchange or symbol missing';
                    ELSE
                        REPLACE INTO tblIPOExchange VALUES (p_sIPOCode, v_nCategory, UPPER(fnIPOField(v_sBatch, ',', 2)));
                    END IF;
                ELSEIF p_sKind = 'B' THEN
                    SET v_sKey = (SELECT sBankId FROM tblIPOBankMaster WHERE sBankId = v_sKey OR sBankName = v_sKey LIMIT 1);
                    IF v_sKey IS NULL THEN
                        SET v_sError = 'Unknown bank';
                    ELSE
                        REPLACE INTO tblIPOBank VALUES (p_sIPOCode, v_sKey);
                    END IF;
                ELSEIF p_sKind = 'F' THEN
                    IF fnIPOToDateTime(v_sKey) IS NULL OR fnIPOToDateTime(fnIPOField(v_sBatch, ',', 2)) IS NULL
                       OR IFNULL(fnIPOField(v_sBatch, ',', 3), '') = '' THEN
                        SET v_sError = 'Invalid dates or favouring missing';
                    ELSE
                        INSERT INTO tblIPOChequeInFavour (sIPOCode, dtStartDate, dtEndDate, sFavouring, sBranchCode)
                        VALUES (p_sIPOCode, fnIPOToDateTime(v_sKey), fnIPOToDateTime(fnIPOField(v_sBatch, ',', 2)),
                                fnIPOField(v_sBatch, ',', 3), IFNULL(fnIPOField(v_sBatch, ',', 4), ''));
                    END IF;
                ELSE
                    SET v_nOffset = IF(p_sKind = 'A' AND p_nCategory IS NULL, 1, IF(p_sKind = 'C', 1, 0));
                    SET v_nCategory = IF(p_sKind = 'A', IFNULL(p_nCategory, fnIPOCategoryCode(v_sKey)), 0);
                    SET v_nFrom = IF(fnIPOField(v_sBatch, ',', v_nOffset + 1) REGEXP '^[0-9]+$', fnIPOField(v_sBatch, ',', v_nOffset + 1), NULL);
                    SET v_nTo = IF(fnIPOField(v_sBatch, ',', v_nOffset + 2) REGEXP '^[0-9]+$', fnIPOField(v_sBatch, ',', v_nOffset + 2), NULL);
                    SET v_sGroup = IFNULL(fnIPOField(v_sBatch, ',', v_nOffset + 3), '');
                    IF v_nCategory IS NULL OR v_nFrom IS NULL OR v_nTo IS NULL OR v_nFrom > v_nTo OR (p_sKind = 'C' AND v_sKey = '') THEN
                        SET v_sError = 'Invalid category, bank or range';
                    ELSEIF p_sKind = 'C' THEN
                        IF EXISTS (SELECT 1 FROM tblIPOChequeRange WHERE sIPOCode = p_sIPOCode AND sBankName = v_sKey
                                   AND nFromChequeNo <= v_nTo AND nToChequeNo >= v_nFrom) THEN
                            SET v_sError = 'Cheque range overlaps another range of the bank';
                        ELSE
                            INSERT INTO tblIPOChequeRange (sIPOCode, sBankName, nFromChequeNo, nToChequeNo) VALUES (p_sIPOCode, UPPER(v_sKey), v_nFrom, v_nTo);
                        END IF;
                    ELSEIF EXISTS (SELECT 1 FROM tblIPOApplicationRange WHERE sIPOCode = p_sIPOCode
                                   AND nFromApplicationNo <= v_nTo AND nToApplicationNo >= v_nFrom) THEN
                        SET v_sError = 'Application range overlaps another range';
                    ELSE
                        INSERT INTO tblIPOApplicationRange (sIPOCode, nAppCategoryCode, nFromApplicationNo, nToApplicationNo, sGroupId)
                        VALUES (p_sIPOCode, v_nCategory, v_nFrom, v_nTo, v_sGroup);
                    END IF;
                END IF;
                IF v_sError IS NOT NULL THEN
                    INSERT INTO tmpIPODetailErrors VALUES (p_sKind, v_sBatch, v_sError);
                END IF;
            END IF;
        END WHILE;
    END IF;
END //

-- Mode A: adds the offer (-1 when the code exists); mode E: edits it (-1 when there is no such offer); then replaces the detail
-- rows that are given. T0: the result; T1: the detail batches that could not be saved (sDetailKind, sDetail, sErrorMessage)
CREATE OR REPLACE PROCEDURE stp_IPOInsertUpdateIPO(IN p_sIPOCode VARCHAR(15), IN p_sIPOName VARCHAR(100), IN p_nIPOType INT,
    IN p_sStatus VARCHAR(5), IN p_sSeries VARCHAR(5), IN p_nFaceValue DECIMAL(18,2), IN p_nTickSize DECIMAL(18,2),
    IN p_nMarketLotQty INT, IN p_nMinLotQty INT, IN p_nTotIssueQty BIGINT, IN p_nTotPublicIssue DECIMAL(20,2), IN p_nAllocMethod INT,
    IN p_nRegistrarId INT, IN p_sIPORating VARCHAR(20), IN p_sRatingAgency VARCHAR(100), IN p_sLeadManager VARCHAR(500),
    IN p_sExchangeDetails TEXT, IN p_sBankDetails TEXT, IN p_sMode VARCHAR(5), IN p_sModifiedBy VARCHAR(50),
    IN p_sProspecteusLink VARCHAR(500), IN p_sRTALink VARCHAR(500), IN p_sClientType VARCHAR(500), IN p_nOfferType INT,
    IN p_sApplnNoDetails TEXT, IN p_sCheqInFavDetails TEXT, IN p_sPayableAmtFlag VARCHAR(5), IN p_nAppCategoryFlag INT,
    IN p_sCheqNoDetails TEXT, IN p_sExternalApplnAllowed VARCHAR(5), IN p_sWalkinBidAllowed VARCHAR(5),
    IN p_nMinPrice DECIMAL(18,2), IN p_nMaxPrice DECIMAL(18,2), IN p_dtFirstDate DATETIME, IN p_dtLastDate DATETIME,
    IN p_sDailyStartTime VARCHAR(10), IN p_sDailyEndTime VARCHAR(10), IN p_sBrokerReco VARCHAR(50), IN p_nBidExchange INT,
    IN p_sISINName VARCHAR(20), IN p_nGenerateManualAppNo INT, IN p_nListing INT, IN p_bPreApplyAllow TINYINT(1))
BEGIN
    DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode);
    DROP TEMPORARY TABLE IF EXISTS tmpIPODetailErrors;
    CREATE TEMPORARY TABLE tmpIPODetailErrors (sDetailKind CHAR(1), sDetail VARCHAR(500), sErrorMessage VARCHAR(200));
    IF (IFNULL(p_sMode, 'A') = 'A' AND v_bExists > 0) OR (p_sMode = 'E' AND v_bExists = 0) THEN
        SELECT -1 AS nResult;
    ELSE
        IF IFNULL(p_sMode, 'A') = 'A' THEN
            INSERT INTO tblIPOMaster (sIPOCode, sIPOName, dtFirstDate, dtLastDate) VALUES (p_sIPOCode, p_sIPOName, p_dtFirstDate, p_dtLastDate);
        END IF;
        UPDATE tblIPOMaster SET sIPOName = p_sIPOName, nIPOType = IFNULL(p_nIPOType, 1), sStatus = IFNULL(p_sStatus, 'A'),
            sSeries = IFNULL(p_sSeries, ''), nFaceValueRs = IFNULL(p_nFaceValue, 0), nTickSize = IFNULL(p_nTickSize, 0),
            nMarketLotBidQty = IFNULL(p_nMarketLotQty, 0), nMinimumLotBidQty = IFNULL(p_nMinLotQty, 0), nTotalIssueQty = IFNULL(p_nTotIssueQty, 0),
            nTotalPublicIssue = IFNULL(p_nTotPublicIssue, 0), nAllocMethod = IFNULL(p_nAllocMethod, 0), nRegistrarID = IFNULL(p_nRegistrarId, 0),
            nIPORating = IFNULL(p_sIPORating, ''), sRatingAgency = IFNULL(p_sRatingAgency, ''), sLeadManager = IFNULL(p_sLeadManager, ''),
            sProspecteusLink = IFNULL(p_sProspecteusLink, ''), sRTALink = IFNULL(p_sRTALink, ''), sClientType = IFNULL(p_sClientType, ''),
            nOfferType = IFNULL(p_nOfferType, 1), sPyableAmtFlag = IFNULL(p_sPayableAmtFlag, ''), nAppCategoryFlag = IFNULL(p_nAppCategoryFlag, 0),
            nExternalApplnAllwdFlag = IFNULL(CAST(NULLIF(p_sExternalApplnAllowed, '') AS SIGNED), 0),
            nWalkinBidAllowedFlag = IFNULL(CAST(NULLIF(p_sWalkinBidAllowed, '') AS SIGNED), 0),
            nMinPrice = p_nMinPrice, nMaxPrice = p_nMaxPrice, dtFirstDate = p_dtFirstDate, dtLastDate = p_dtLastDate,
            dtDailyStartTime = IFNULL(p_sDailyStartTime, ''), dtDailyEndTime = IFNULL(p_sDailyEndTime, ''), sBrokerReco = NULLIF(p_sBrokerReco, ''),
            nBidPrefExchange = NULLIF(p_nBidExchange, 0), sISINName = IFNULL(p_sISINName, ''), nGenerateManualAppNo = IFNULL(p_nGenerateManualAppNo, 0),
            nListing = IFNULL(p_nListing, 0), bPreApplyAllow = IFNULL(p_bPreApplyAllow, 0), sModifiedBy = IFNULL(p_sModifiedBy, ''), dtModifiedDate = NOW()
        WHERE sIPOCode = p_sIPOCode;
        CALL stp_IPOSaveDetails(p_sIPOCode, 'X', p_sExchangeDetails, NULL);
        CALL stp_IPOSaveDetails(p_sIPOCode, 'B', p_sBankDetails, NULL);
        CALL stp_IPOSaveDetails(p_sIPOCode, 'A', p_sApplnNoDetails, NULL);
        CALL stp_IPOSaveDetails(p_sIPOCode, 'F', p_sCheqInFavDetails, NULL);
        CALL stp_IPOSaveDetails(p_sIPOCode, 'C', p_sCheqNoDetails, NULL);
        SELECT 0 AS nResult;
    END IF;
    SELECT sDetailKind, sDetail, sErrorMessage FROM tmpIPODetailErrors;
    DROP TEMPORARY TABLE tmpIPODetailErrors;
END //

-- One offer: T0 the master row, T1 exchanges, T2 banks, T3 application ranges, T4 cheque favour, T5 cheque ranges
CREATE OR REPLACE PROCEDURE stp_IPOGetIPOMaster(IN p_sIPOCode VARCHAR(15))
BEGIN
    SELECT m.*, IFNULL(r.sRegistrarName, '') AS sRegistrarName,
        COALESCE(m.nBidPrefExchange, (SELECT MIN(nExchangeID) FROM tblIPOExchange e WHERE e.sIPOCode = m.sIPOCode)) AS nExchange
    FROM tblIPOMaster m LEFT JOIN tblIPORegistrarMaster r ON r.nRegistrarID = m.nRegistrarID WHERE m.sIPOCode = p_sIPOCode;
    SELECT e.sIPOCode, e.nExchangeID, x.sExchangeName, e.sExchangeCode FROM tblIPOExchange e
        JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID WHERE e.sIPOCode = p_sIPOCode ORDER BY e.nExchangeID;
    SELECT b.sIPOCode, b.sBankId, k.sBankName FROM tblIPOBank b JOIN tblIPOBankMaster k ON k.sBankId = b.sBankId
        WHERE b.sIPOCode = p_sIPOCode ORDER BY k.sBankName;
    CALL stp_IPOGetApplicationRanges(p_sIPOCode);
    SELECT sIPOCode, dtStartDate, dtEndDate, sFavouring, sBranchCode FROM tblIPOChequeInFavour WHERE sIPOCode = p_sIPOCode ORDER BY dtStartDate;
    SELECT sIPOCode, sBankName, nFromChequeNo, nToChequeNo FROM tblIPOChequeRange WHERE sIPOCode = p_sIPOCode ORDER BY sBankName, nFromChequeNo;
END //

-- The application ranges of an offer
CREATE OR REPLACE PROCEDURE stp_IPOGetApplicationRanges(IN p_sIPOCode VARCHAR(15))
    SELECT a.sIPOCode, a.nAppCategoryCode, c.sAppShortDesc, c.sAppRangeCode, a.nFromApplicationNo, a.nToApplicationNo, a.sGroupId
    FROM tblIPOApplicationRange a JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = a.nAppCategoryCode
    WHERE a.sIPOCode = p_sIPOCode ORDER BY a.nFromApplicationNo //

-- The bid rules of an offer per category (T0), its application ranges (T1) and cheque favour (T2)
CREATE OR REPLACE PROCEDURE stp_IPOGetIPOMasterDetails(IN p_sIPOCode VARCHAR(15))
BEGIN
    SELECT d.*, c.sAppShortDesc, c.sAppCategoryDesc FROM tblIPOCategoryDetails d
        JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = d.nAppCategoryCode WHERE d.sIPOCode = p_sIPOCode ORDER BY d.nAppCategoryCode;
    CALL stp_IPOGetApplicationRanges(p_sIPOCode);
    SELECT sIPOCode, dtStartDate, dtEndDate, sFavouring, sBranchCode FROM tblIPOChequeInFavour WHERE sIPOCode = p_sIPOCode ORDER BY dtStartDate;
END //

-- Offers with their offer-type name and exchanges, as the lists show them
CREATE OR REPLACE VIEW vwIPOMasterList AS
    SELECT m.sIPOCode, m.sIPOName, m.nOfferType, o.sOfferTypeName AS OfferType, m.nIPOType, m.nType, m.sStatus, m.sSeries,
        m.nMinPrice, m.nMaxPrice, m.dtFirstDate, m.dtLastDate, m.nTotalIssueQty, m.nFaceValueRs, m.nMarketLotBidQty,
        m.nMinimumLotBidQty, m.bPreApplyAllow, m.nListing,
        IFNULL((SELECT GROUP_CONCAT(x.sExchangeName ORDER BY x.nExchangeID) FROM tblIPOExchange e
                JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID WHERE e.sIPOCode = m.sIPOCode), '') AS sExchange
    FROM tblIPOMaster m LEFT JOIN tblIPOOfferTypeMaster o ON o.nOfferType = m.nOfferType //

-- Offers whose name and code hold the keys, of the IPO type and offer type given, bidding within the dates given (all when not given)
CREATE OR REPLACE PROCEDURE stp_IPOGetIPOList(IN p_sIPOName VARCHAR(100), IN p_sIPOCode VARCHAR(15), IN p_sIPOType VARCHAR(5),
    IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50), IN p_nOfferType INT)
    SELECT * FROM vwIPOMasterList
    WHERE (IFNULL(p_sIPOName, '') = '' OR sIPOName LIKE CONCAT('%', p_sIPOName, '%'))
      AND (IFNULL(p_sIPOCode, '') = '' OR sIPOCode LIKE CONCAT('%', p_sIPOCode, '%'))
      AND (IFNULL(p_sIPOType, '') = '' OR CAST(nIPOType AS CHAR) = p_sIPOType)
      AND (IFNULL(p_nOfferType, 0) <= 0 OR nOfferType = p_nOfferType)
      AND (fnIPOToDateTime(p_sFromDate) IS NULL OR dtLastDate >= fnIPOToDateTime(p_sFromDate))
      AND (fnIPOToDateTime(p_sToDate) IS NULL OR DATE(dtFirstDate) <= DATE(fnIPOToDateTime(p_sToDate)))
    ORDER BY dtFirstDate DESC //

-- T0 current, T1 forthcoming, T2 past offers; the filter C, F or P keeps only that list (others: all three); status 1: active offers only
CREATE OR REPLACE PROCEDURE stp_IPOGetCurrentPastFutureIPO(IN p_sIPOName VARCHAR(100), IN p_sFilter VARCHAR(5), IN p_nStatus INT,
    IN p_nOfferType INT, IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpIPOList;
    CREATE TEMPORARY TABLE tmpIPOList AS
        SELECT *, IF(dtFirstDate > NOW(), 'F', IF(dtLastDate < NOW(), 'P', 'C')) AS sListType FROM vwIPOMasterList
        WHERE (IFNULL(p_sIPOName, '') = '' OR sIPOName LIKE CONCAT('%', p_sIPOName, '%'))
          AND (IFNULL(p_nStatus, 0) <> 1 OR sStatus = 'A')
          AND (IFNULL(p_nOfferType, 0) <= 0 OR nOfferType = p_nOfferType)
          AND (fnIPOToDateTime(p_sFromDate) IS NULL OR dtLastDate >= fnIPOToDateTime(p_sFromDate))
          AND (fnIPOToDateTime(p_sToDate) IS NULL OR DATE(dtFirstDate) <= DATE(fnIPOToDateTime(p_sToDate)));
    IF IFNULL(p_sFilter, '') IN ('C', 'F', 'P') THEN
        DELETE FROM tmpIPOList WHERE sListType <> p_sFilter;
    END IF;
    SELECT * FROM tmpIPOList WHERE sListType = 'C' ORDER BY dtLastDate;
    SELECT * FROM tmpIPOList WHERE sListType = 'F' ORDER BY dtFirstDate;
    SELECT * FROM tmpIPOList WHERE sListType = 'P' ORDER BY dtLastDate DESC;
    DROP TEMPORARY TABLE tmpIPOList;
END //

-- Deletes an offer with its details: nSuccess 0 deleted, -1 bids exist, -2 no such offer
CREATE OR REPLACE PROCEDURE stp_IPODeleteIPO(IN p_sIPOCode VARCHAR(15))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode) THEN
        SELECT -2 AS nSuccess;
    ELSEIF EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode) THEN
        SELECT -1 AS nSuccess;
    ELSE
        DELETE FROM tblIPOExchange WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOBank WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOApplicationRange WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOChequeRange WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOChequeInFavour WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode;
        DELETE FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode;
        SELECT 0 AS nSuccess;
    END IF;
END //

-- The groups that application ranges are assigned to, with the number of offers
CREATE OR REPLACE PROCEDURE stp_TestGroupID()
    SELECT sGroupId, COUNT(DISTINCT sIPOCode) AS nIPOCount FROM tblIPOApplicationRange WHERE sGroupId <> '' GROUP BY sGroupId ORDER BY sGroupId //

-- The offers that already use one of these exchange symbols
CREATE OR REPLACE PROCEDURE stp_IPOValidateExchangeCodes(IN p_sNSECode VARCHAR(20), IN p_sBSECode VARCHAR(20), IN p_sMCXCode VARCHAR(20))
    SELECT e.sIPOCode, x.sExchangeName, e.sExchangeCode FROM tblIPOExchange e JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
    WHERE (x.sExchangeName = 'NSE' AND e.sExchangeCode = p_sNSECode) OR (x.sExchangeName = 'BSE' AND e.sExchangeCode = p_sBSECode)
       OR (x.sExchangeName = 'MCX' AND e.sExchangeCode = p_sMCXCode) //

-- 1 when the offer exists, else 0
CREATE OR REPLACE PROCEDURE stp_IPOIsIPOExist(IN p_sIPOCode VARCHAR(15))
    SELECT COUNT(*) FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode //

-- 1 when the end date-time is past
CREATE OR REPLACE PROCEDURE stp_IPOIsPastIPO(IN p_sEndDateTime VARCHAR(50))
    SELECT IF(fnIPOToDateTime(p_sEndDateTime) < NOW(), 1, 0) //

-- 1 when the start date-time is still to come
CREATE OR REPLACE PROCEDURE stp_IPOIsFutureIPO(IN p_sStartDateTime VARCHAR(50))
    SELECT IF(fnIPOToDateTime(p_sStartDateTime) > NOW(), 1, 0) //

-- 1 when no bid of the offer (of the group and category given, when given) holds an application number of the range, else 0
CREATE OR REPLACE PROCEDURE stp_IPOAppRangeDeletionAllowed(IN p_sIPOCode VARCHAR(15), IN p_sGroupId VARCHAR(20),
    IN p_sFromNo VARCHAR(20), IN p_sToNo VARCHAR(20), IN p_sCategory VARCHAR(20))
    SELECT IF(EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode
                      AND nApplicationNo BETWEEN CAST(p_sFromNo AS UNSIGNED) AND CAST(p_sToNo AS UNSIGNED)
                      AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId)
                      AND (IFNULL(p_sCategory, '') = '' OR nCategoryCode = fnIPOCategoryCode(p_sCategory))), 0, 1) //

-- 1 when the range of the category (and group) given overlaps no range of another category or group of the offer,
-- 0 when it does, -1 when the range is not a range
CREATE OR REPLACE PROCEDURE stp_IPOAppRangeEditionAllowed(IN p_sIPOCode VARCHAR(15), IN p_sGroupId VARCHAR(20),
    IN p_sFromNo VARCHAR(20), IN p_sToNo VARCHAR(20), IN p_sCategory VARCHAR(20))
    SELECT IF(NOT (p_sFromNo REGEXP '^[0-9]+$' AND p_sToNo REGEXP '^[0-9]+$') OR CAST(p_sFromNo AS UNSIGNED) > CAST(p_sToNo AS UNSIGNED), -1,
              IF(EXISTS (SELECT 1 FROM tblIPOApplicationRange a WHERE a.sIPOCode = p_sIPOCode
                         AND a.nFromApplicationNo <= CAST(p_sToNo AS UNSIGNED) AND a.nToApplicationNo >= CAST(p_sFromNo AS UNSIGNED)
                         AND NOT (a.nAppCategoryCode <=> fnIPOCategoryCode(p_sCategory) AND a.sGroupId = IFNULL(p_sGroupId, ''))), 0, 1)) //

-- 1 when no bid of the offer holds a cheque of the bank given with a number in the range, else 0
CREATE OR REPLACE PROCEDURE stp_IPOCheqRangeEditionAllowed(IN p_sIPOCode VARCHAR(15), IN p_nFromNo INT, IN p_nToNo INT, IN p_sBankName VARCHAR(100))
    SELECT IF(EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND sChequeBankBranch = p_sBankName
                      AND sChequeNo REGEXP '^[0-9]+$' AND CAST(sChequeNo AS UNSIGNED) BETWEEN p_nFromNo AND p_nToNo), 0, 1) //

-- The bids of an offer (none: no transaction holds the code)
CREATE OR REPLACE PROCEDURE stp_ValidateIPOCode(IN p_sIPOCode VARCHAR(15))
    SELECT sIPOCode, nApplicationNo, nCategoryCode, nBidStatus, dtBidDate FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode ORDER BY dtBidDate //

-- The bids of an offer (of one category when given) placed before the new start or after the new end date
-- (flag 1: start only, 2: end only, else both; a date on or before 01-Jan-1990 is not given)
CREATE OR REPLACE PROCEDURE stp_IPOBidsOutsideDates(IN p_sIPOCode VARCHAR(15), IN p_nCategory INT, IN p_sEndDateTime VARCHAR(50),
    IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
BEGIN
    DECLARE v_dtStart DATETIME DEFAULT IF(IFNULL(p_nFlag, 0) = 2 OR fnIPOToDateTime(p_sStartDateTime) <= '1990-01-01', NULL, fnIPOToDateTime(p_sStartDateTime));
    DECLARE v_dtEnd DATETIME DEFAULT IF(IFNULL(p_nFlag, 0) = 1 OR fnIPOToDateTime(p_sEndDateTime) <= '1990-01-01', NULL, fnIPOToDateTime(p_sEndDateTime));
    SELECT sIPOCode, nApplicationNo, nCategoryCode, nBidStatus, dtBidDate FROM tblIPOTransaction
    WHERE sIPOCode = p_sIPOCode AND (p_nCategory IS NULL OR nCategoryCode = p_nCategory)
      AND (dtBidDate < v_dtStart OR dtBidDate > v_dtEnd) ORDER BY dtBidDate;
END //

CREATE OR REPLACE PROCEDURE stp_ValidateIPODates(IN p_sIPOCode VARCHAR(15), IN p_sEndDateTime VARCHAR(50), IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
    CALL stp_IPOBidsOutsideDates(p_sIPOCode, NULL, p_sEndDateTime, p_sStartDateTime, p_nFlag) //

-- The offer type of an offer
CREATE OR REPLACE PROCEDURE stp_GetOfferType(IN p_sIPOCode VARCHAR(15))
    SELECT m.nOfferType, o.sOfferTypeName FROM tblIPOMaster m LEFT JOIN tblIPOOfferTypeMaster o ON o.nOfferType = m.nOfferType
    WHERE m.sIPOCode = p_sIPOCode //

-- The application ranges of the offer's other categories that the range overlaps
CREATE OR REPLACE PROCEDURE stp_ValidateApplnNo(IN p_sIPOCode VARCHAR(15), IN p_sFromNo VARCHAR(20), IN p_sToNo VARCHAR(20), IN p_nAppCategory INT)
    SELECT a.sIPOCode, a.nAppCategoryCode, c.sAppShortDesc, a.nFromApplicationNo, a.nToApplicationNo
    FROM tblIPOApplicationRange a JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = a.nAppCategoryCode
    WHERE a.sIPOCode = p_sIPOCode AND a.nAppCategoryCode <> IFNULL(p_nAppCategory, -1)
      AND a.nFromApplicationNo <= CAST(p_sToNo AS UNSIGNED) AND a.nToApplicationNo >= CAST(p_sFromNo AS UNSIGNED) //

DELIMITER ;

DELIMITER //

-- Mode A: adds the bid rules of an offer category, mode E: edits them; then replaces the category's application ranges when given
-- ("from no,to no[,group id]#...") and, with p_bUpdatePrice, re-prices the category's pending cut-off bids at the cap price.
-- nSuccess 0 saved, -1 no such offer or category, -2 the category exists already (A) or is not set up (E), -3 a range could not be saved (nothing saved)
CREATE OR REPLACE PROCEDURE stp_IPOInsertUpdateFPOCategory(IN p_sIPOCode VARCHAR(15), IN p_nAppCategory INT, IN p_dtStartDate DATETIME,
    IN p_dtEndDate DATETIME, IN p_sMinMarginFlag VARCHAR(5), IN p_sDiscountFlag VARCHAR(5), IN p_nFloorPrice DECIMAL(18,2),
    IN p_nCapPrice DECIMAL(18,2), IN p_nMinAmt DECIMAL(20,2), IN p_nMaxAmt DECIMAL(20,2), IN p_nMinMargin DECIMAL(18,2),
    IN p_nMaxBidQtyLots INT, IN p_nDiscount DECIMAL(18,2), IN p_nBidModification INT, IN p_nBidPriceModification INT,
    IN p_nBidQtyModification INT, IN p_bBidTypeManual TINYINT(1), IN p_bBidTypeCutOff TINYINT(1), IN p_bPartPriceFlag TINYINT(1),
    IN p_nPartialPrice DECIMAL(18,2), IN p_sModifiedBy VARCHAR(50), IN p_sMode VARCHAR(5), IN p_nBidCancellation INT,
    IN p_nDiscFloorPrice INT, IN p_nDiscCapPrice INT, IN p_nDiscMinAmt INT, IN p_nDiscMaxAmt INT, IN p_nProOrderAllowed INT,
    IN p_sApplnNoDetails TEXT, IN p_nBidModificationWalkin INT, IN p_nBidQtyModificationWalkin INT, IN p_nBidPriceModificationWalkin INT,
    IN p_nWalkinModifyAllowed INT, IN p_nWalkinRevisionAllowed INT, IN p_bUpdatePrice TINYINT(1))
BEGIN
    DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nAppCategory);
    IF NOT EXISTS (SELECT 1 FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode)
       OR NOT EXISTS (SELECT 1 FROM tblIPOAppCategoryMaster WHERE nAppCategoryCode = p_nAppCategory) THEN
        SELECT -1 AS nSuccess;
    ELSEIF (IFNULL(p_sMode, 'A') = 'A' AND v_bExists > 0) OR (p_sMode = 'E' AND v_bExists = 0) THEN
        SELECT -2 AS nSuccess;
    ELSE
        DROP TEMPORARY TABLE IF EXISTS tmpIPODetailErrors;
        CREATE TEMPORARY TABLE tmpIPODetailErrors (sDetailKind CHAR(1), sDetail VARCHAR(500), sErrorMessage VARCHAR(200));
        START TRANSACTION;
        IF IFNULL(p_sMode, 'A') = 'A' THEN
            INSERT INTO tblIPOCategoryDetails (sIPOCode, nAppCategoryCode, dtStartDate, dtEndDate) VALUES (p_sIPOCode, p_nAppCategory, p_dtStartDate, p_dtEndDate);
        END IF;
        UPDATE tblIPOCategoryDetails SET dtStartDate = p_dtStartDate, dtEndDate = p_dtEndDate, sMinMarginFlag = IFNULL(p_sMinMarginFlag, '0'),
            sDiscountFlag = IFNULL(p_sDiscountFlag, '0'), nMinPrice = IFNULL(p_nFloorPrice, 0), nMaxPrice = IFNULL(p_nCapPrice, 0),
            nMinAmt = IFNULL(p_nMinAmt, 0), nMaxAmt = IFNULL(p_nMaxAmt, 0), nMinMargin = IFNULL(p_nMinMargin, 0),
            nMaxBidQtyInLots = IFNULL(p_nMaxBidQtyLots, 0), nDiscount = IFNULL(p_nDiscount, 0), nBidModifyFlag = IFNULL(p_nBidModification, 0),
            nPriceModifyFlag = IFNULL(p_nBidPriceModification, 0), nBidQtyModifyFlag = IFNULL(p_nBidQtyModification, 0),
            bBidManualFlag = IFNULL(p_bBidTypeManual, 0), bBidCutOffFlag = IFNULL(p_bBidTypeCutOff, 0), nBidPartialFlag = IFNULL(p_bPartPriceFlag, 0),
            nPartialPriceRs = IFNULL(p_nPartialPrice, 0), nBidCancellation = IFNULL(p_nBidCancellation, 0),
            nDiscloseFloorPrice = IFNULL(p_nDiscFloorPrice, 0), nDiscloseCapPrice = IFNULL(p_nDiscCapPrice, 0),
            nDiscloseMinAmt = IFNULL(p_nDiscMinAmt, 0), nDiscloseMaxAmt = IFNULL(p_nDiscMaxAmt, 0), nProOrderAllowed = IFNULL(p_nProOrderAllowed, 0),
            nBidModifyFlagWalkin = IFNULL(p_nBidModificationWalkin, 0), nBidQtyModifyFlagWalkin = IFNULL(p_nBidQtyModificationWalkin, 0),
            nPriceModifyFlagWalkin = IFNULL(p_nBidPriceModificationWalkin, 0), nWalkinModifyAllowed = IFNULL(p_nWalkinModifyAllowed, 0),
            nWalkinRevisionAllowed = IFNULL(p_nWalkinRevisionAllowed, 0), sModifiedBy = IFNULL(p_sModifiedBy, ''), dtModifiedDate = NOW()
        WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nAppCategory;
        CALL stp_IPOSaveDetails(p_sIPOCode, 'A', p_sApplnNoDetails, p_nAppCategory);
        IF p_bUpdatePrice THEN
            UPDATE tblIPOTransaction SET nPrice = ROUND(p_nCapPrice * 100)
            WHERE sIPOCode = p_sIPOCode AND nCategoryCode = p_nAppCategory AND nBidStatus = 1 AND bCutOffFlag = 1;
        END IF;
        IF EXISTS (SELECT 1 FROM tmpIPODetailErrors) THEN
            ROLLBACK;
            SELECT -3 AS nSuccess;
        ELSE
            COMMIT;
            SELECT 0 AS nSuccess;
        END IF;
        DROP TEMPORARY TABLE tmpIPODetailErrors;
    END IF;
END //

-- The login (sLoginUserId, sLoginGroupId) of a web user
CREATE OR REPLACE PROCEDURE stp_IPOGetClientDetails(IN p_sUserId VARCHAR(20))
    SELECT sLoginUserId, sLoginGroupId FROM tblWAClientMaster WHERE CAST(nWAUserId AS CHAR) = p_sUserId //

-- The bids of an offer category
CREATE OR REPLACE PROCEDURE stp_IPOGetTransactionBidDetails(IN p_sIPOCode VARCHAR(15), IN p_nAppCategory INT)
    SELECT nTransactionNo, nApplicationNo, sClientId, sGroupId, nQuantity, nPrice, bCutOffFlag, nBidStatus, nPaymentMode, dtBidDate
    FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nCategoryCode = p_nAppCategory ORDER BY nApplicationNo //

-- Re-prices the pending cut-off bids of an offer at the new price (rupees); the number of bids re-priced
CREATE OR REPLACE PROCEDURE stp_IPOUpdatePendingBidPrice(IN p_sIPOCode VARCHAR(15), IN p_sNewPrice VARCHAR(20))
BEGIN
    IF p_sNewPrice REGEXP '^[0-9]+(\\.[0-9]+)?$' THEN
        UPDATE tblIPOBidDetails b JOIN tblIPOTransaction t ON t.nTransactionNo = b.nTransactionNo
        SET b.nPrice = ROUND(CAST(p_sNewPrice AS DECIMAL(18,2)) * 100)
        WHERE t.sIPOCode = p_sIPOCode AND t.nBidStatus = 1 AND b.sBidCutOffFlag = 'Y';
        UPDATE tblIPOTransaction SET nPrice = ROUND(CAST(p_sNewPrice AS DECIMAL(18,2)) * 100)
        WHERE sIPOCode = p_sIPOCode AND nBidStatus = 1 AND bCutOffFlag = 1;
    END IF;
    SELECT ROW_COUNT();
END //

-- Removes an offer category with its application ranges: 0 removed, -1 no such category or it has bids
CREATE OR REPLACE PROCEDURE stp_FPORemoveFPOCategory(IN p_sIPOCode VARCHAR(15), IN p_nAppCategory INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nAppCategory)
       OR EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nCategoryCode = p_nAppCategory) THEN
        SELECT -1;
    ELSE
        DELETE FROM tblIPOApplicationRange WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nAppCategory;
        DELETE FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nAppCategory;
        SELECT 0;
    END IF;
END //

-- The number of bids of an offer per category
CREATE OR REPLACE PROCEDURE stp_GetFPOTransaction(IN p_sIPOCode VARCHAR(15))
    SELECT t.nCategoryCode AS nAppCategoryCode, c.sAppCategoryDesc, COUNT(*) AS nBidCount
    FROM tblIPOTransaction t LEFT JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = t.nCategoryCode
    WHERE t.sIPOCode = p_sIPOCode GROUP BY t.nCategoryCode, c.sAppCategoryDesc ORDER BY t.nCategoryCode //

-- Sets the offer's price band from its categories (lowest floor, highest cap) and its type: fixed price (2) when they meet, else book building (1)
CREATE OR REPLACE PROCEDURE stp_FPOChangeCapPrice(IN p_sIPOCode VARCHAR(15))
BEGIN
    UPDATE tblIPOMaster m JOIN (SELECT sIPOCode, MIN(nMinPrice) AS nFloor, MAX(nMaxPrice) AS nCap FROM tblIPOCategoryDetails
                                WHERE sIPOCode = p_sIPOCode GROUP BY sIPOCode) d ON d.sIPOCode = m.sIPOCode
    SET m.nMinPrice = d.nFloor, m.nMaxPrice = d.nCap, m.nIPOType = IF(d.nFloor = d.nCap, 2, 1), m.dtModifiedDate = NOW();
    SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE stp_ValidateFPOCategryDates(IN p_sIPOCode VARCHAR(15), IN p_nAppCategory INT, IN p_sEndDateTime VARCHAR(50),
    IN p_sStartDateTime VARCHAR(50), IN p_nFlag INT)
    CALL stp_IPOBidsOutsideDates(p_sIPOCode, p_nAppCategory, p_sEndDateTime, p_sStartDateTime, p_nFlag) //

-- The highest application number that the bids of an offer category use (no row when none)
CREATE OR REPLACE PROCEDURE stp_IPOApplicationStatus(IN p_sIPOCode VARCHAR(15), IN p_nAppCategory INT)
    SELECT nApplicationNo FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nCategoryCode = p_nAppCategory
    ORDER BY nApplicationNo DESC LIMIT 1 //

-- The bids of an offer that hold cheques of the bank numbered within the range, highest cheque first
CREATE OR REPLACE PROCEDURE stp_IPOGetChequeDetails(IN p_sIPOCode VARCHAR(15), IN p_sBankName VARCHAR(100), IN p_nFromNo INT, IN p_nToNo INT)
    SELECT sIPOCode, sChequeBankBranch, CAST(sChequeNo AS UNSIGNED) AS nChequeNo, nApplicationNo, sClientId, sGroupId
    FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND sChequeBankBranch = p_sBankName AND sChequeNo REGEXP '^[0-9]+$'
      AND CAST(sChequeNo AS UNSIGNED) BETWEEN p_nFromNo AND p_nToNo ORDER BY nChequeNo DESC //

-- The cheque ranges of an offer for a bank, with the number of cheques issued to bids from each
CREATE OR REPLACE PROCEDURE stp_IPOGetAllChequeDetails(IN p_sIPOCode VARCHAR(15), IN p_sBankName VARCHAR(100))
    SELECT r.sIPOCode, r.sBankName, r.nFromChequeNo, r.nToChequeNo,
        (SELECT COUNT(*) FROM tblIPOTransaction t WHERE t.sIPOCode = r.sIPOCode AND t.sChequeBankBranch = r.sBankName
         AND t.sChequeNo REGEXP '^[0-9]+$' AND CAST(t.sChequeNo AS UNSIGNED) BETWEEN r.nFromChequeNo AND r.nToChequeNo) AS nIssuedCount
    FROM tblIPOChequeRange r WHERE r.sIPOCode = p_sIPOCode AND r.sBankName = p_sBankName ORDER BY r.nFromChequeNo //

-- The price and quantity modification flags of an offer category (3: not allowed)
CREATE OR REPLACE PROCEDURE stp_GetIPOBidQtyPriceModification(IN p_sIPOCode VARCHAR(15), IN p_sAppCategory VARCHAR(10))
    SELECT nPriceModifyFlag, nBidQtyModifyFlag FROM tblIPOCategoryDetails
    WHERE sIPOCode = p_sIPOCode AND CAST(nAppCategoryCode AS CHAR) = p_sAppCategory //

-- The minimum bid of an offer in lots
CREATE OR REPLACE PROCEDURE stp_GetIPOMinLot(IN p_sIPOCode VARCHAR(15))
    SELECT nMinimumLotBidQty FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode //

-- The application categories of an offer with their names and bid windows
CREATE OR REPLACE PROCEDURE stp_GetIPOTypeAppCategoryDetails(IN p_sIPOCode VARCHAR(15))
    SELECT d.sIPOCode, d.nAppCategoryCode, c.sAppShortDesc, c.sAppCategoryDesc, d.dtStartDate, d.dtEndDate
    FROM tblIPOCategoryDetails d JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = d.nAppCategoryCode
    WHERE d.sIPOCode = p_sIPOCode ORDER BY d.nAppCategoryCode //

-- One category of an offer with all its parameters; flag 'A' = only while its bid window is open
CREATE OR REPLACE PROCEDURE stp_GetFPOCategoryDetails(IN p_sIPOCode VARCHAR(15), IN p_nAppCategoryCode INT, IN p_sFlag VARCHAR(5))
    SELECT c.sAppShortDesc, c.sAppCategoryDesc, d.* FROM tblIPOCategoryDetails d JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = d.nAppCategoryCode
    WHERE d.sIPOCode = p_sIPOCode AND d.nAppCategoryCode = p_nAppCategoryCode
      AND (IFNULL(p_sFlag, '') <> 'A' OR NOW() BETWEEN d.dtStartDate AND d.dtEndDate) //

DELIMITER ;
