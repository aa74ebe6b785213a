-- Client types with their exchange codes, client types mapped to an instrument (IPO, bond), bond categories (J20-J23)
-- and the common look-ups of the screens (J25). Reads the offer master of 03_ipo.sql.

-- Client types (sStatus '1' = active)
CREATE TABLE tblIPOClientTypeMaster (
    sClientTypeCode VARCHAR(10)  NOT NULL PRIMARY KEY,
    sClientTypeName VARCHAR(100) NOT NULL,
    sStatus         CHAR(1)      NOT NULL DEFAULT '1'
);
INSERT INTO tblIPOClientTypeMaster (sClientTypeCode, sClientTypeName) VALUES ('IND', 'Individual'), ('HUF', 'Hindu Undivided Family'),
    ('CO', 'Body Corporate'), ('NRI', 'Non Resident Indian'), ('TRS', 'Trust');

-- The exchange codes of a client type, one row an exchange: the codes of its band (bCounter 0) and, when the band has an
-- amount condition, of its counter band (bCounter 1). nCondition 0 none, 1 up to nAmount, 2 above nAmount (rupees)
CREATE TABLE tblIPOClientTypeExchangeCode (
    nId             INT AUTO_INCREMENT PRIMARY KEY,
    sClientTypeCode VARCHAR(10)   NOT NULL,
    bCounter        TINYINT(1)    NOT NULL DEFAULT 0,
    sLabel          VARCHAR(100)  NOT NULL DEFAULT '',
    nAmount         DECIMAL(20,2) NULL,
    nCondition      INT           NOT NULL DEFAULT 0,
    nExchangeID     INT           NOT NULL,
    sIPOExchCode    VARCHAR(10)   NOT NULL DEFAULT '',
    sBondExchCode   VARCHAR(10)   NOT NULL DEFAULT '',
    KEY (sClientTypeCode)
);
INSERT INTO tblIPOClientTypeExchangeCode (sClientTypeCode, sLabel, nExchangeID, sIPOExchCode, sBondExchCode)
    SELECT c.sClientTypeCode, c.sClientTypeName, x.nExchangeID, c.sClientTypeCode, c.sClientTypeCode
    FROM tblIPOClientTypeMaster c CROSS JOIN tblIPOExchangeMaster x;

-- Bonds and their categories, as far as the client types read them (09_bonds.sql adds the rest of their columns)
CREATE TABLE IF NOT EXISTS tblBondMaster (
    sBondCode VARCHAR(15)  NOT NULL PRIMARY KEY,
    sBondName VARCHAR(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS tblBondCategory (
    sBondCode             VARCHAR(15)  NOT NULL,
    nAppCategoryCode      INT          NOT NULL,
    sAppCategoryName      VARCHAR(100) NOT NULL DEFAULT '',
    sAppCategoryShortName VARCHAR(20)  NOT NULL DEFAULT '',
    PRIMARY KEY (sBondCode, nAppCategoryCode)
);

-- The client types (codes comma-separated) mapped to an instrument (sInstrType IPO or BOND) in one application category
CREATE TABLE tblInstrClientType (
    sInstrCode         VARCHAR(15)  NOT NULL,
    sInstrType         VARCHAR(5)   NOT NULL,
    nAppCategoryCode   INT          NOT NULL,
    sClientTypeCode    VARCHAR(500) NOT NULL DEFAULT '',
    sDefaultClientType VARCHAR(10)  NOT NULL DEFAULT '',
    PRIMARY KEY (sInstrType, sInstrCode, nAppCategoryCode)
);

-- The exchange codes that each client type of a bond category goes to the exchanges with
CREATE TABLE tblBondCategoryClientTypeMap (
    sBondCode        VARCHAR(15) NOT NULL,
    nAppCategoryCode INT         NOT NULL,
    sClientTypeCode  VARCHAR(10) NOT NULL,
    sNSECode         VARCHAR(10) NOT NULL DEFAULT '',
    sBSECode         VARCHAR(10) NOT NULL DEFAULT '',
    PRIMARY KEY (sBondCode, nAppCategoryCode, sClientTypeCode)
);

-- ASBA cities and the banks that serve them by mapping type (the location-bank upload owns these tables)
CREATE TABLE IF NOT EXISTS tblWACityMaster (
    sCityCode VARCHAR(10)  NOT NULL PRIMARY KEY,
    sCityDesc VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO tblWACityMaster VALUES ('MUM', 'MUMBAI'), ('DEL', 'NEW DELHI'), ('CHE', 'CHENNAI'), ('KOL', 'KOLKATA'), ('BLR', 'BENGALURU');
CREATE TABLE IF NOT EXISTS tblWALocationBankMapping (
    sBankId      VARCHAR(20) NOT NULL,
    sCityCode    VARCHAR(10) NOT NULL,
    nMappingType INT         NOT NULL,
    nStatus      INT         NOT NULL DEFAULT 1,
    PRIMARY KEY (sBankId, sCityCode, nMappingType)
);

-- The hours in which a group (sClientId '') or one client of it may enter bids (hh:mm)
CREATE TABLE tblIPOBidEntryConfigTime (
    sGroupId   VARCHAR(20) NOT NULL,
    sClientId  VARCHAR(20) NOT NULL DEFAULT '',
    sStartTime VARCHAR(5)  NOT NULL,
    sEndTime   VARCHAR(5)  NOT NULL,
    PRIMARY KEY (sGroupId, sClientId)
);

-- Web-admin sessions of the users
CREATE TABLE tblWAUserSession (
    sUserId     VARCHAR(20)  NOT NULL,
    sGroupId    VARCHAR(20)  NOT NULL,
    SessionId   VARCHAR(100) NOT NULL,
    dtLoginTime DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (sUserId, sGroupId)
);

-- Order (bid) statuses, the nBidStatus of a bid
CREATE TABLE tblIPOOrderStatusMaster (
    nBidStatus     INT          NOT NULL PRIMARY KEY,
    sBidStatus     VARCHAR(5)   NOT NULL,
    sBidStatusDesc VARCHAR(50)  NOT NULL
);
INSERT INTO tblIPOOrderStatusMaster VALUES (1, 'P', 'Pending'), (2, 'CF', 'Confirmed'), (3, 'C', 'Cancelled'), (4, 'REJ', 'Rejected');

-- The recommendations a broker may give on an offer
CREATE TABLE tblIPOBrokerRecoMaster (
    nBrokerRecoId INT         NOT NULL PRIMARY KEY,
    sBrokerReco   VARCHAR(50) NOT NULL
);
INSERT INTO tblIPOBrokerRecoMaster VALUES (1, 'Subscribe'), (2, 'Subscribe for Listing Gains'), (3, 'Subscribe for Long Term'),
    (4, 'Neutral'), (5, 'Avoid');

DELIMITER //

-- ===== Client types and their exchange codes (J20, J21) =====

-- Kind 'C': the client types (by code, by part of the name, all when none) with their IPO codes at BSE and NSE
CREATE OR REPLACE PROCEDURE stp_GetClientTypeList(IN p_sType VARCHAR(5), IN p_sCode VARCHAR(10), IN p_sName VARCHAR(100))
BEGIN
    SELECT c.sClientTypeCode, c.sClientTypeName,
        IFNULL(GROUP_CONCAT(DISTINCT IF(x.sExchangeName = 'BSE', NULLIF(e.sIPOExchCode, ''), NULL)), '') AS sBSECode,
        IFNULL(GROUP_CONCAT(DISTINCT IF(x.sExchangeName = 'NSE', NULLIF(e.sIPOExchCode, ''), NULL)), '') AS sNSECode, c.sStatus
    FROM tblIPOClientTypeMaster c
    LEFT JOIN tblIPOClientTypeExchangeCode e ON e.sClientTypeCode = c.sClientTypeCode
    LEFT JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
    WHERE p_sType = 'C' AND (IFNULL(p_sCode, '') = '' OR c.sClientTypeCode = p_sCode)
      AND (IFNULL(p_sName, '') = '' OR c.sClientTypeName LIKE CONCAT('%', p_sName, '%'))
    GROUP BY c.sClientTypeCode, c.sClientTypeName, c.sStatus ORDER BY c.sClientTypeName;
END //

-- The exchange codes of a client type (all when none); with a value, only the band of that amount and condition
CREATE OR REPLACE PROCEDURE stp_IPOViewExchangeClientTypeCode(IN p_sCode VARCHAR(10), IN p_sValue VARCHAR(30), IN p_nCondition INT)
BEGIN
    SELECT c.sClientTypeCode, c.sClientTypeName, c.sStatus, e.bCounter, e.sLabel, e.nAmount, e.nCondition, e.nExchangeID,
        x.sExchangeName, e.sIPOExchCode, e.sBondExchCode
    FROM tblIPOClientTypeExchangeCode e
    JOIN tblIPOClientTypeMaster c ON c.sClientTypeCode = e.sClientTypeCode
    LEFT JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
    WHERE (IFNULL(p_sCode, '') = '' OR e.sClientTypeCode = p_sCode)
      AND (IFNULL(p_sValue, '') = '' OR (e.nAmount = p_sValue AND e.nCondition = IFNULL(p_nCondition, 0)))
    ORDER BY e.sClientTypeCode, e.bCounter, e.nExchangeID;
END //

-- Saves the status and the exchange codes of a client type; the XML holds one <Exchange> an exchange:
-- <ExchangeDetails><Exchange><nExchangeID/><sIPOExchCode/><sBondExchCode/></Exchange>...</ExchangeDetails>.
-- Mode A adds the codes of a client type that has none, mode E replaces them. '' when saved, else the reason
CREATE OR REPLACE PROCEDURE stp_IPOSaveClientTypeExchangeCode(IN p_sCode VARCHAR(10), IN p_nStatus INT, IN p_sXml TEXT,
    IN p_sCounterXml TEXT, IN p_sMode VARCHAR(5), IN p_sLabel VARCHAR(100), IN p_sAmt VARCHAR(30), IN p_nCondition INT,
    IN p_sCounterLabel VARCHAR(100), IN p_sCounterAmt VARCHAR(30), IN p_nCounterCondition INT)
BEGIN
    DECLARE v_nBand INT DEFAULT 0;
    DECLARE v_nRow INT;
    DECLARE v_sXml TEXT;
    IF NOT EXISTS (SELECT 1 FROM tblIPOClientTypeMaster WHERE sClientTypeCode = p_sCode) THEN
        SELECT 'Client type does not exist.';
    ELSEIF p_sMode = 'A' AND EXISTS (SELECT 1 FROM tblIPOClientTypeExchangeCode WHERE sClientTypeCode = p_sCode) THEN
        SELECT 'Exchange codes of the client type already exist.';
    ELSE
        UPDATE tblIPOClientTypeMaster SET sStatus = IF(p_nStatus = 1, '1', '0') WHERE sClientTypeCode = p_sCode;
        DELETE FROM tblIPOClientTypeExchangeCode WHERE sClientTypeCode = p_sCode;
        WHILE v_nBand <= IF(IFNULL(p_nCondition, 0) <> 0 AND IFNULL(p_nCounterCondition, 0) <> 0, 1, 0) DO
            SET v_sXml = IF(v_nBand = 0, p_sXml, p_sCounterXml), v_nRow = 1;
            WHILE v_nRow <= IFNULL(ExtractValue(v_sXml, 'count(/ExchangeDetails/Exchange)'), 0) DO
                INSERT INTO tblIPOClientTypeExchangeCode (sClientTypeCode, bCounter, sLabel, nAmount, nCondition, nExchangeID, sIPOExchCode, sBondExchCode)
                VALUES (p_sCode, v_nBand, IFNULL(IF(v_nBand = 0, p_sLabel, p_sCounterLabel), ''), NULLIF(IF(v_nBand = 0, p_sAmt, p_sCounterAmt), ''),
                    IFNULL(IF(v_nBand = 0, p_nCondition, p_nCounterCondition), 0),
                    ExtractValue(v_sXml, CONCAT('/ExchangeDetails/Exchange[', v_nRow, ']/nExchangeID')),
                    ExtractValue(v_sXml, CONCAT('/ExchangeDetails/Exchange[', v_nRow, ']/sIPOExchCode')),
                    ExtractValue(v_sXml, CONCAT('/ExchangeDetails/Exchange[', v_nRow, ']/sBondExchCode')));
                SET v_nRow = v_nRow + 1;
            END WHILE;
            SET v_nBand = v_nBand + 1;
        END WHILE;
        SELECT '';
    END IF;
END //

-- Deletes the band of a client type with that amount and condition: 0, or -1 when there is none
CREATE OR REPLACE PROCEDURE stp_IPOBondDeleteExchangeClientTypeCode(IN p_sCode VARCHAR(10), IN p_sAmt VARCHAR(30), IN p_nCondition INT)
BEGIN
    DELETE FROM tblIPOClientTypeExchangeCode WHERE sClientTypeCode = p_sCode AND nCondition = IFNULL(p_nCondition, 0)
        AND (IFNULL(p_nCondition, 0) = 0 OR nAmount = p_sAmt);
    SELECT IF(ROW_COUNT() > 0, 0, -1);
END //

-- The exchange codes (IPO and bond, BSE and NSE) that another client type already has: one message a clash
CREATE OR REPLACE PROCEDURE stp_IPOValidateExchClientTypeCode(IN p_sCode VARCHAR(10), IN p_sBondBSECode VARCHAR(10),
    IN p_sBondNSECode VARCHAR(10), IN p_sIPOBSECode VARCHAR(10), IN p_sIPONSECode VARCHAR(10))
BEGIN
    SELECT DISTINCT CONCAT(v.sKind, ' code ', v.sExchCode, ' of ', x.sExchangeName, ' is used by client type ', e.sClientTypeCode, '.') AS sMessage
    FROM (SELECT 'IPO' AS sKind, 'BSE' AS sExchange, p_sIPOBSECode AS sExchCode UNION ALL SELECT 'IPO', 'NSE', p_sIPONSECode
          UNION ALL SELECT 'Bond', 'BSE', p_sBondBSECode UNION ALL SELECT 'Bond', 'NSE', p_sBondNSECode) v
    JOIN tblIPOExchangeMaster x ON x.sExchangeName = v.sExchange
    JOIN tblIPOClientTypeExchangeCode e ON e.nExchangeID = x.nExchangeID AND e.sClientTypeCode <> p_sCode
        AND IF(v.sKind = 'IPO', e.sIPOExchCode, e.sBondExchCode) = v.sExchCode
    WHERE IFNULL(v.sExchCode, '') <> '';
END //

-- For bonds: the clashes as for IPOs, then the mistakes in the conditions and amounts of the band and its counter band
CREATE OR REPLACE PROCEDURE stp_BondsValidateExchClientTypeCode(IN p_sCode VARCHAR(10), IN p_sBondBSECode VARCHAR(10),
    IN p_sBondNSECode VARCHAR(10), IN p_sIPOBSECode VARCHAR(10), IN p_sIPONSECode VARCHAR(10), IN p_nPCondition INT,
    IN p_nCCondition INT, IN p_sPAmt VARCHAR(30), IN p_sCAmt VARCHAR(30))
BEGIN
    CALL stp_IPOValidateExchClientTypeCode(p_sCode, p_sBondBSECode, p_sBondNSECode, p_sIPOBSECode, p_sIPONSECode);
    SELECT 'Condition is not valid.' AS sMessage FROM DUAL WHERE IFNULL(p_nPCondition, 0) NOT IN (0, 1, 2) OR IFNULL(p_nCCondition, 0) NOT IN (0, 1, 2)
    UNION ALL SELECT 'Amount is not valid.' FROM DUAL WHERE IFNULL(p_nPCondition, 0) <> 0 AND NOT IFNULL(p_sPAmt, '') REGEXP '^[0-9]+(\\.[0-9]+)?$'
    UNION ALL SELECT 'Counter amount is not valid.' FROM DUAL WHERE IFNULL(p_nCCondition, 0) <> 0 AND NOT IFNULL(p_sCAmt, '') REGEXP '^[0-9]+(\\.[0-9]+)?$'
    UNION ALL SELECT 'Condition and counter condition must differ.' FROM DUAL WHERE IFNULL(p_nPCondition, 0) <> 0 AND p_nPCondition = p_nCCondition;
END //

-- 0 when a band of the client type takes the amount, else -1
CREATE OR REPLACE PROCEDURE stp_CheckCondition(IN p_sAmount VARCHAR(30), IN p_sCode VARCHAR(10))
BEGIN
    SELECT IF(EXISTS (SELECT 1 FROM tblIPOClientTypeExchangeCode WHERE sClientTypeCode = p_sCode AND (nCondition = 0
        OR (nCondition = 1 AND CAST(p_sAmount AS DECIMAL(20,2)) <= nAmount) OR (nCondition = 2 AND CAST(p_sAmount AS DECIMAL(20,2)) > nAmount))), 0, -1);
END //

-- The client type of a client, then its default DP account
CREATE OR REPLACE PROCEDURE stp_IPOGetClientTypeforUser(IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT sClientTypeCode FROM tblWAClientMaster WHERE sLoginUserId = p_sClientId AND sLoginGroupId = p_sGroupId;
    SELECT d.sDPId, d.sClientBeneficiaryId FROM tblWAClientDPDetails d JOIN tblWAClientMaster c ON c.nWAUserId = d.nWAUserId
    WHERE c.sLoginUserId = p_sClientId AND c.sLoginGroupId = p_sGroupId AND d.bDefaultDP = 1;
END //

-- ===== Client types mapped to an instrument (J21, J22) =====

-- Reads a bond category's client-type map <ClientTypeMap><Map><sClientTypeCode/><sNSECode/><sBSECode/></Map>...</ClientTypeMap>
-- into tmpBondClientTypeMap
CREATE OR REPLACE PROCEDURE stp_BondReadClientTypeMap(IN p_sXml TEXT)
BEGIN
    DECLARE v_nRow INT DEFAULT 1;
    CREATE OR REPLACE TEMPORARY TABLE tmpBondClientTypeMap (sClientTypeCode VARCHAR(10), sNSECode VARCHAR(10), sBSECode VARCHAR(10));
    WHILE v_nRow <= IFNULL(ExtractValue(p_sXml, 'count(/ClientTypeMap/Map)'), 0) DO
        INSERT INTO tmpBondClientTypeMap VALUES (ExtractValue(p_sXml, CONCAT('/ClientTypeMap/Map[', v_nRow, ']/sClientTypeCode')),
            ExtractValue(p_sXml, CONCAT('/ClientTypeMap/Map[', v_nRow, ']/sNSECode')), ExtractValue(p_sXml, CONCAT('/ClientTypeMap/Map[', v_nRow, ']/sBSECode')));
        SET v_nRow = v_nRow + 1;
    END WHILE;
END //

-- Mode A maps client types to an instrument (type IPO, or BOND/B) in a category, mode E edits them (the default client
-- type too when given); a category may be named by its short name. For a bond the category's names and client-type map
-- are saved too. 0 saved, -1 already mapped, -2 no such mapping, -3 no such instrument
CREATE OR REPLACE PROCEDURE stp_InstrClientTypeInsertUpdate(IN p_sCode VARCHAR(15), IN p_sType VARCHAR(5), IN p_sClientType VARCHAR(500),
    IN p_sMode VARCHAR(5), IN p_sDefault VARCHAR(10), IN p_sXml TEXT, IN p_nAppCategoryCode INT, IN p_sAppCategoryName VARCHAR(100),
    IN p_sAppCategoryShortName VARCHAR(20))
BEGIN
    DECLARE v_sType VARCHAR(5) DEFAULT IF(p_sType IN ('B', 'BOND'), 'BOND', 'IPO');
    DECLARE v_nCategory INT DEFAULT IFNULL(p_nAppCategoryCode, 0);
    IF v_nCategory = 0 AND IFNULL(p_sAppCategoryShortName, '') <> '' THEN
        SELECT IFNULL(MAX(nAppCategoryCode), 0) INTO v_nCategory FROM (
            SELECT nAppCategoryCode FROM tblIPOAppCategoryMaster WHERE v_sType = 'IPO' AND sAppShortDesc = p_sAppCategoryShortName
            UNION ALL SELECT nAppCategoryCode FROM tblBondCategory WHERE v_sType = 'BOND' AND sBondCode = p_sCode AND sAppCategoryShortName = p_sAppCategoryShortName) c;
    END IF;
    IF NOT EXISTS (SELECT sIPOCode FROM tblIPOMaster WHERE v_sType = 'IPO' AND sIPOCode = p_sCode
                   UNION ALL SELECT sBondCode FROM tblBondMaster WHERE v_sType = 'BOND' AND sBondCode = p_sCode) THEN
        SELECT -3;
    ELSEIF p_sMode = 'A' AND EXISTS (SELECT 1 FROM tblInstrClientType WHERE sInstrType = v_sType AND sInstrCode = p_sCode AND nAppCategoryCode = v_nCategory) THEN
        SELECT -1;
    ELSEIF p_sMode <> 'A' AND NOT EXISTS (SELECT 1 FROM tblInstrClientType WHERE sInstrType = v_sType AND sInstrCode = p_sCode AND nAppCategoryCode = v_nCategory) THEN
        SELECT -2;
    ELSE
        INSERT INTO tblInstrClientType VALUES (p_sCode, v_sType, v_nCategory, REPLACE(IFNULL(p_sClientType, ''), ' ', ''), IFNULL(p_sDefault, ''))
        ON DUPLICATE KEY UPDATE sClientTypeCode = VALUES(sClientTypeCode), sDefaultClientType = IF(IFNULL(p_sDefault, '') = '', sDefaultClientType, p_sDefault);
        IF v_sType = 'BOND' AND IFNULL(p_sAppCategoryName, '') <> '' THEN
            INSERT INTO tblBondCategory (sBondCode, nAppCategoryCode, sAppCategoryName, sAppCategoryShortName)
                VALUES (p_sCode, v_nCategory, p_sAppCategoryName, IFNULL(p_sAppCategoryShortName, ''))
            ON DUPLICATE KEY UPDATE sAppCategoryName = p_sAppCategoryName, sAppCategoryShortName = IFNULL(p_sAppCategoryShortName, '');
        END IF;
        IF v_sType = 'BOND' AND IFNULL(p_sXml, '') <> '' THEN
            CALL stp_BondReadClientTypeMap(p_sXml);
            DELETE FROM tblBondCategoryClientTypeMap WHERE sBondCode = p_sCode AND nAppCategoryCode = v_nCategory;
            INSERT INTO tblBondCategoryClientTypeMap SELECT p_sCode, v_nCategory, sClientTypeCode, sNSECode, sBSECode FROM tmpBondClientTypeMap;
        END IF;
        SELECT 0;
    END IF;
END //

-- Removes the client types of an instrument (code or name) in a category: 0, -1 when it has live bids there, -2 no such mapping
CREATE OR REPLACE PROCEDURE stp_DeleteInstrClientType(IN p_sName VARCHAR(100), IN p_nAppCategoryCode INT)
BEGIN
    DECLARE v_sCode VARCHAR(15);
    SELECT MAX(sInstrCode) INTO v_sCode FROM tblInstrClientType WHERE nAppCategoryCode = p_nAppCategoryCode
        AND sInstrCode IN (SELECT p_sName UNION SELECT sIPOCode FROM tblIPOMaster WHERE sIPOName = p_sName UNION SELECT sBondCode FROM tblBondMaster WHERE sBondName = p_sName);
    IF v_sCode IS NULL THEN
        SELECT -2;
    ELSEIF EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = v_sCode AND nCategoryCode = p_nAppCategoryCode AND nBidStatus NOT IN (3, 4))
        OR EXISTS (SELECT 1 FROM tblBondTransaction WHERE sBondCode = v_sCode AND nClientCategory = p_nAppCategoryCode AND nBidStatus NOT IN (3, 4)) THEN
        SELECT -1;
    ELSE
        DELETE FROM tblInstrClientType WHERE sInstrCode = v_sCode AND nAppCategoryCode = p_nAppCategoryCode;
        DELETE FROM tblBondCategoryClientTypeMap WHERE sBondCode = v_sCode AND nAppCategoryCode = p_nAppCategoryCode;
        SELECT 0;
    END IF;
END //

-- The live bids of an instrument (type IPO, or BOND/B) per client type, of the given client types (all when none)
CREATE OR REPLACE PROCEDURE stp_isBidSumbittedIPOBond(IN p_sCode VARCHAR(15), IN p_sType VARCHAR(5), IN p_sClientType VARCHAR(500))
BEGIN
    SELECT t.sClientTypeCode, COUNT(*) AS nBidCount FROM (SELECT sIPOCode, sClientTypeCode, nBidStatus FROM tblIPOTransaction
        UNION ALL SELECT sBondCode, sClientTypeCode, nBidStatus FROM tblBondTransaction) t
    WHERE t.sIPOCode = p_sCode AND t.nBidStatus NOT IN (3, 4)
      AND (IFNULL(p_sClientType, '') = '' OR FIND_IN_SET(t.sClientTypeCode, REPLACE(p_sClientType, ' ', '')))
      AND EXISTS (SELECT 1 FROM tblIPOMaster WHERE p_sType NOT IN ('B', 'BOND') AND sIPOCode = p_sCode
                  UNION ALL SELECT 1 FROM tblBondMaster WHERE p_sType IN ('B', 'BOND') AND sBondCode = p_sCode)
    GROUP BY t.sClientTypeCode ORDER BY t.sClientTypeCode;
END //

-- The offers (code or name: exact when p_nExact is 1, else a part) with their client types per category (desc or short
-- desc, all when none); then the names of the client types; then the names per category
CREATE OR REPLACE PROCEDURE stp_IPOGetClientTypeList(IN p_sName VARCHAR(100), IN p_nExact INT, IN p_sCategory VARCHAR(100))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmpIPOClientType AS
        SELECT i.sIPOCode, i.sIPOName, m.nAppCategoryCode, IFNULL(a.sAppCategoryDesc, '') AS sAppCategoryDesc,
            IFNULL(a.sAppShortDesc, '') AS sAppShortDesc, m.sClientTypeCode, m.sDefaultClientType
        FROM tblInstrClientType m JOIN tblIPOMaster i ON i.sIPOCode = m.sInstrCode
        LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = m.nAppCategoryCode
        WHERE m.sInstrType = 'IPO' AND (IFNULL(p_sName, '') = '' OR p_sName IN (i.sIPOCode, i.sIPOName)
              OR (IFNULL(p_nExact, 0) <> 1 AND (i.sIPOCode LIKE CONCAT('%', p_sName, '%') OR i.sIPOName LIKE CONCAT('%', p_sName, '%'))))
          AND (IFNULL(p_sCategory, '') = '' OR p_sCategory IN (a.sAppCategoryDesc, a.sAppShortDesc));
    SELECT t.*, CAST('' AS CHAR(1000)) AS ClientTypeName, CAST('' AS CHAR(2000)) AS ClientTypeCodeName
    FROM tmpIPOClientType t ORDER BY t.sIPOName, t.nAppCategoryCode;
    SELECT sClientTypeCode, sClientTypeName FROM tblIPOClientTypeMaster ORDER BY sClientTypeCode;
    SELECT DISTINCT c.sClientTypeCode, t.nAppCategoryCode AS iAppCategoryCode, c.sClientTypeName
    FROM tmpIPOClientType t JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, t.sClientTypeCode);
END //

-- The bonds (code or name: exact when p_nExact is 1, else a part) with their client types per category (the code, the
-- name or short name; all when none or -1); then the client-type maps; then the names per category
CREATE OR REPLACE PROCEDURE stp_BondGetClientTypeList(IN p_sName VARCHAR(100), IN p_nExact INT, IN p_sCategory VARCHAR(100))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmpBondClientType AS
        SELECT b.sBondCode, b.sBondName, m.nAppCategoryCode, IFNULL(c.sAppCategoryName, '') AS sAppCategoryName,
            IFNULL(c.sAppCategoryShortName, '') AS sAppCategoryShortName, m.sClientTypeCode, m.sDefaultClientType
        FROM tblInstrClientType m JOIN tblBondMaster b ON b.sBondCode = m.sInstrCode
        LEFT JOIN tblBondCategory c ON c.sBondCode = m.sInstrCode AND c.nAppCategoryCode = m.nAppCategoryCode
        WHERE m.sInstrType = 'BOND' AND (IFNULL(p_sName, '') = '' OR p_sName IN (b.sBondCode, b.sBondName)
              OR (IFNULL(p_nExact, 0) <> 1 AND (b.sBondCode LIKE CONCAT('%', p_sName, '%') OR b.sBondName LIKE CONCAT('%', p_sName, '%'))))
          AND (IFNULL(p_sCategory, '') IN ('', '-1') OR p_sCategory IN (CAST(m.nAppCategoryCode AS CHAR), c.sAppCategoryName, c.sAppCategoryShortName));
    SELECT t.*, CAST('' AS CHAR(1000)) AS ClientTypeName, CAST('' AS CHAR(2000)) AS ClientTypeCodeName
    FROM tmpBondClientType t ORDER BY t.sBondName, t.nAppCategoryCode;
    SELECT p.* FROM tblBondCategoryClientTypeMap p
    WHERE EXISTS (SELECT 1 FROM tmpBondClientType t WHERE t.sBondCode = p.sBondCode AND t.nAppCategoryCode = p.nAppCategoryCode);
    SELECT DISTINCT c.sClientTypeCode, t.nAppCategoryCode AS iAppCategoryCode, c.sClientTypeName
    FROM tmpBondClientType t JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, t.sClientTypeCode);
END //

-- The client types mapped to an offer (all offers when none) in a category
CREATE OR REPLACE PROCEDURE stp_GetMappedClientTypeList(IN p_nAppCategoryCode INT, IN p_sIPOCode VARCHAR(15))
BEGIN
    SELECT DISTINCT c.sClientTypeCode, c.sClientTypeName, c.sStatus
    FROM tblInstrClientType m JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, m.sClientTypeCode)
    WHERE m.sInstrType = 'IPO' AND m.nAppCategoryCode = p_nAppCategoryCode AND (IFNULL(p_sIPOCode, '') = '' OR m.sInstrCode = p_sIPOCode)
    ORDER BY c.sClientTypeName;
END //

-- Every client-type mapping of the offers
CREATE OR REPLACE PROCEDURE stp_IPOGetClientTypeMaster()
BEGIN
    SELECT m.sInstrCode AS sIPOCode, i.sIPOName, m.nAppCategoryCode, IFNULL(a.sAppCategoryDesc, '') AS sAppCategoryDesc,
        m.sClientTypeCode, m.sDefaultClientType
    FROM tblInstrClientType m JOIN tblIPOMaster i ON i.sIPOCode = m.sInstrCode
    LEFT JOIN tblIPOAppCategoryMaster a ON a.nAppCategoryCode = m.nAppCategoryCode
    WHERE m.sInstrType = 'IPO' ORDER BY i.sIPOName, m.nAppCategoryCode;
END //

-- Every client-type mapping of the bonds
CREATE OR REPLACE PROCEDURE stp_BondGetClientTypeMaster()
BEGIN
    SELECT m.sInstrCode AS sBondCode, b.sBondName, m.nAppCategoryCode, IFNULL(c.sAppCategoryName, '') AS sAppCategoryName,
        m.sClientTypeCode, m.sDefaultClientType
    FROM tblInstrClientType m JOIN tblBondMaster b ON b.sBondCode = m.sInstrCode
    LEFT JOIN tblBondCategory c ON c.sBondCode = m.sInstrCode AND c.nAppCategoryCode = m.nAppCategoryCode
    WHERE m.sInstrType = 'BOND' ORDER BY b.sBondName, m.nAppCategoryCode;
END //

-- The active client types of a bond (code or name) category that may bid, of the allowed ones (all when none), with their exchange codes
CREATE OR REPLACE PROCEDURE stp_GetClientTypeMappedListForBondsBid(IN p_sBond VARCHAR(100), IN p_sAllowed VARCHAR(500), IN p_nAppCategoryCode INT)
BEGIN
    SELECT c.sClientTypeCode, c.sClientTypeName, IFNULL(p.sNSECode, '') AS sNSECode, IFNULL(p.sBSECode, '') AS sBSECode
    FROM tblInstrClientType m JOIN tblBondMaster b ON b.sBondCode = m.sInstrCode
    JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, m.sClientTypeCode)
    LEFT JOIN tblBondCategoryClientTypeMap p ON p.sBondCode = m.sInstrCode AND p.nAppCategoryCode = m.nAppCategoryCode AND p.sClientTypeCode = c.sClientTypeCode
    WHERE m.sInstrType = 'BOND' AND p_sBond IN (b.sBondCode, b.sBondName) AND m.nAppCategoryCode = p_nAppCategoryCode AND c.sStatus = '1'
      AND (IFNULL(p_sAllowed, '') = '' OR FIND_IN_SET(c.sClientTypeCode, REPLACE(p_sAllowed, ' ', '')))
    ORDER BY c.sClientTypeName;
END //

-- The bonds and client types with live bids
CREATE OR REPLACE PROCEDURE stp_BidPlacedForBonds()
BEGIN
    SELECT DISTINCT t.sIPOCode AS sBondCode, t.nCategoryCode AS nAppCategoryCode, t.sClientTypeCode
    FROM (SELECT sIPOCode, nCategoryCode, sClientTypeCode, nBidStatus FROM tblIPOTransaction
          UNION ALL SELECT sBondCode, nClientCategory, sClientTypeCode, nBidStatus FROM tblBondTransaction) t
    JOIN tblBondMaster b ON b.sBondCode = t.sIPOCode
    WHERE t.nBidStatus NOT IN (3, 4) ORDER BY t.sIPOCode, t.nCategoryCode, t.sClientTypeCode;
END //

-- The mistakes of a bond's client-type map (XML as in stp_BondReadClientTypeMap): unknown bond or client type, or an
-- exchange code that is not a bond code of the client type at that exchange
CREATE OR REPLACE PROCEDURE stp_BondsValidateExchClientTypeCodeForCategories(IN p_sBondCode VARCHAR(15), IN p_sXml TEXT)
BEGIN
    CALL stp_BondReadClientTypeMap(p_sXml);
    SELECT CONCAT('Bond ', p_sBondCode, ' does not exist.') AS sMessage FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM tblBondMaster WHERE sBondCode = p_sBondCode)
    UNION ALL SELECT CONCAT('Client type ', t.sClientTypeCode, ' does not exist.') FROM tmpBondClientTypeMap t
        WHERE NOT EXISTS (SELECT 1 FROM tblIPOClientTypeMaster c WHERE c.sClientTypeCode = t.sClientTypeCode)
    UNION ALL SELECT CONCAT(x.sExchangeName, ' code ', IF(x.sExchangeName = 'NSE', t.sNSECode, t.sBSECode), ' is not a bond code of client type ', t.sClientTypeCode, '.')
        FROM tmpBondClientTypeMap t JOIN tblIPOExchangeMaster x ON x.sExchangeName IN ('NSE', 'BSE')
        WHERE IF(x.sExchangeName = 'NSE', t.sNSECode, t.sBSECode) <> '' AND EXISTS (SELECT 1 FROM tblIPOClientTypeMaster c WHERE c.sClientTypeCode = t.sClientTypeCode)
          AND NOT EXISTS (SELECT 1 FROM tblIPOClientTypeExchangeCode e WHERE e.sClientTypeCode = t.sClientTypeCode AND e.nExchangeID = x.nExchangeID
                          AND e.sBondExchCode = IF(x.sExchangeName = 'NSE', t.sNSECode, t.sBSECode));
END //

-- ===== Instrument flags and bond categories (J23) =====

CREATE OR REPLACE PROCEDURE stp_IPOGetExternalApplicationFlag(IN p_sIPOName VARCHAR(100))
BEGIN
    SELECT nExternalApplnAllwdFlag, sIPOCode FROM tblIPOMaster WHERE p_sIPOName IN (sIPOName, sIPOCode);
END //

CREATE OR REPLACE PROCEDURE stp_IPOGetWalkinBidFlag(IN p_sIPOName VARCHAR(100))
BEGIN
    SELECT nWalkinBidAllowedFlag, sIPOCode FROM tblIPOMaster WHERE p_sIPOName IN (sIPOName, sIPOCode);
END //

-- One category of a bond with its client types, then its client-type map
CREATE OR REPLACE PROCEDURE stp_GetBondCategoryDetails(IN p_nAppCategoryCode INT, IN p_sCode VARCHAR(15))
BEGIN
    SELECT c.sBondCode, c.nAppCategoryCode, c.sAppCategoryName, c.sAppCategoryShortName, IFNULL(m.sClientTypeCode, '') AS sClientTypeCode,
        IFNULL(m.sDefaultClientType, '') AS sDefaultClientType
    FROM tblBondCategory c LEFT JOIN tblInstrClientType m ON m.sInstrType = 'BOND' AND m.sInstrCode = c.sBondCode AND m.nAppCategoryCode = c.nAppCategoryCode
    WHERE c.sBondCode = p_sCode AND c.nAppCategoryCode = p_nAppCategoryCode;
    SELECT sClientTypeCode, sNSECode, sBSECode FROM tblBondCategoryClientTypeMap WHERE sBondCode = p_sCode AND nAppCategoryCode = p_nAppCategoryCode;
END //

CREATE OR REPLACE PROCEDURE stp_GetBondCategories(IN p_sCode VARCHAR(15))
BEGIN
    SELECT nAppCategoryCode, sAppCategoryName, sAppCategoryShortName FROM tblBondCategory WHERE sBondCode = p_sCode ORDER BY nAppCategoryCode;
END //

-- ===== Common look-ups (J25) =====

CREATE OR REPLACE PROCEDURE stp_IPOGetExchangeList()
BEGIN
    SELECT nExchangeID, sExchangeName, sExchangeDesc FROM tblIPOExchangeMaster ORDER BY nExchangeID;
END //

-- The exchanges that a client type has codes for
CREATE OR REPLACE PROCEDURE stp_IPOGetExchangeListForClientType()
BEGIN
    SELECT nExchangeID, sExchangeName FROM tblIPOExchangeMaster WHERE sExchangeName IN ('NSE', 'BSE') ORDER BY nExchangeID;
END //

CREATE OR REPLACE PROCEDURE stp_GetIPOMasterBrokerReco()
BEGIN
    SELECT nBrokerRecoId, sBrokerReco FROM tblIPOBrokerRecoMaster ORDER BY nBrokerRecoId;
END //

CREATE OR REPLACE PROCEDURE stp_IPOGetBankDetails()
BEGIN
    SELECT sBankId, sBankName FROM tblIPOBankMaster WHERE sStatus = '1' ORDER BY sBankName;
END //

-- The offers of an offer type (all when none)
CREATE OR REPLACE PROCEDURE stp_IPOGetIPOCodes(IN p_nOfferType INT)
BEGIN
    SELECT sIPOCode, sIPOName, nOfferType FROM tblIPOMaster WHERE p_nOfferType IS NULL OR nOfferType = p_nOfferType ORDER BY sIPOCode;
END //

CREATE OR REPLACE PROCEDURE stp_IPOGetOrderStatus()
BEGIN
    SELECT nBidStatus, sBidStatus, sBidStatusDesc FROM tblIPOOrderStatusMaster ORDER BY nBidStatus;
END //

-- The DP accounts of a client, the default first
CREATE OR REPLACE PROCEDURE stp_IPOGetDPID(IN p_sLoginId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT d.sDPId, d.sDPName, d.sClientBeneficiaryId, d.bDefaultDP FROM tblWAClientDPDetails d JOIN tblWAClientMaster c ON c.nWAUserId = d.nWAUserId
    WHERE c.sLoginUserId = p_sLoginId AND c.sLoginGroupId = p_sGroupId ORDER BY d.bDefaultDP DESC, d.sDPId;
END //

-- The ASBA banks of a mapping type, then the cities where the given bank serves it
CREATE OR REPLACE PROCEDURE stp_IPOGetASBAMastersForOrder(IN p_nType INT, IN p_sBankId VARCHAR(20))
BEGIN
    SELECT DISTINCT b.sBankId, b.sBankName FROM tblWALocationBankMapping m JOIN tblIPOBankMaster b ON b.sBankId = m.sBankId
    WHERE m.nMappingType = p_nType AND m.nStatus = 1 ORDER BY b.sBankName;
    SELECT c.sCityCode, c.sCityDesc FROM tblWALocationBankMapping m JOIN tblWACityMaster c ON c.sCityCode = m.sCityCode
    WHERE m.nMappingType = p_nType AND m.nStatus = 1 AND m.sBankId = p_sBankId ORDER BY c.sCityDesc;
END //

-- The bid-entry hours of a client: its own, else its group's
CREATE OR REPLACE PROCEDURE stp_IPOGetBidEntryConfigurableTime(IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT sStartTime, sEndTime FROM tblIPOBidEntryConfigTime WHERE sGroupId = p_sGroupId AND sClientId IN (p_sClientId, '')
    ORDER BY sClientId DESC LIMIT 1;
END //

-- The latest session of a web-admin user
CREATE OR REPLACE PROCEDURE stp_WAGetSessionId(IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT SessionId FROM tblWAUserSession WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId ORDER BY dtLoginTime DESC LIMIT 1;
END //

-- Kind P: the payment-gateway reference of a placed transaction (of the client when given); else the transaction
CREATE OR REPLACE PROCEDURE stp_MFGetPlacedTransactionDetails(IN p_sTransactionNo VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_sKind VARCHAR(1))
BEGIN
    IF p_sKind = 'P' THEN
        SELECT sPGRefNo FROM tblIPOTransaction WHERE nTransactionNo = p_sTransactionNo AND (IFNULL(p_sClientId, '') = '' OR sClientId = p_sClientId);
    ELSE
        SELECT nTransactionNo, sIPOCode, nApplicationNo, sClientId, sGroupId, nBidStatus, sPGRefNo FROM tblIPOTransaction
        WHERE nTransactionNo = p_sTransactionNo AND (IFNULL(p_sClientId, '') = '' OR sClientId = p_sClientId);
    END IF;
END //

-- Error: the number of bids with the application number ('0' = it does not exist)
CREATE OR REPLACE PROCEDURE stp_IPOCheckApplicationNo(IN p_nApplicationNo BIGINT)
BEGIN
    SELECT COUNT(*) AS Error FROM tblIPOTransaction WHERE nApplicationNo = p_nApplicationNo;
END //

DELIMITER ;
