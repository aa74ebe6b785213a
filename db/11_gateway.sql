-- The scheduled exchange jobs (IPOManager, J65-J68) and the exchange gateway's answers stored (IPOCommonMethods, J64):
-- the schedules, the offer-master download from the gateway merged into the IPO master (db/03_ipo.sql), the master cache,
-- the DP and UPI statuses of the bids and the parked bids sent to the exchange (the bid table of db/05_bids.sql).

-- ---------------------------------------------------------------- schedules
-- A job that the scheduler runs: nOperationType 1 IPO master auto download, 2 update UPI status; at sScheduleTime, or every
-- nInterval minutes between sStartTime and sEndTime when nInterval > 0
CREATE TABLE tblIPOScheduleJobs (
    nSchedularId   INT AUTO_INCREMENT PRIMARY KEY,
    sScheduleType  VARCHAR(20) NOT NULL DEFAULT '',
    sScheduleMode  VARCHAR(20) NOT NULL DEFAULT '',
    nOperationType INT         NOT NULL,
    sScheduleTime  TIME        NULL,
    bActive        TINYINT(1)  NOT NULL DEFAULT 1,
    nInterval      INT         NOT NULL DEFAULT 0,
    sStartTime     TIME        NOT NULL DEFAULT '00:00:00',
    sEndTime       TIME        NOT NULL DEFAULT '00:00:00',
    dtModifiedDate DATETIME    NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- ---------------------------------------------------------------- offer master from the gateway
-- What OfferMasterSchedularNSE bulk-copies: one row an NSE offer
CREATE TABLE tbl_TempIPOMasterNSE (
    sSymbol            VARCHAR(50)  NULL,
    sName              VARCHAR(200) NULL,
    nLotSize           BIGINT       NULL,
    nMinBidQuantity    BIGINT       NULL,
    nFaceValueRs       DOUBLE       NULL,
    nMinPrice          DOUBLE       NULL,
    nMaxPrice          DOUBLE       NULL,
    nTickSize          DOUBLE       NULL,
    nCuttOffPrice      DOUBLE       NULL,
    dtBiddingStartDate DATETIME     NULL,
    dtBiddingEndDate   DATETIME     NULL,
    dtDailyStartTime   DATETIME     NULL,
    dtDailyEndTime     DATETIME     NULL,
    sIsin              VARCHAR(20)  NULL,
    nIssueSize         BIGINT       NULL,
    sRegistrar         VARCHAR(200) NULL,
    dtT1ModStartDate   DATETIME     NULL,
    dtT1ModEndDate     DATETIME     NULL,
    dtT1ModStartTime   DATETIME     NULL,
    dtT1ModEndTime     DATETIME     NULL,
    sIssueType         VARCHAR(20)  NULL,
    nIPOType           VARCHAR(5)   NULL,
    nType              INT          NULL,
    nOfferType         INT          NULL
);

-- The UPI-allowed investor categories of the NSE offers with their bidding times
CREATE TABLE tbl_TempIPOMasterNSECategoryDetails (
    sSymbol     VARCHAR(50) NULL,
    sCode       VARCHAR(20) NULL,
    dtStartTime VARCHAR(20) NULL,
    dtEndTime   VARCHAR(20) NULL
);

-- What OfferMasterSchedularBSE bulk-copies: one row a BSE offer
CREATE TABLE tbl_TempIPOMasterBSE (
    sSymbol               VARCHAR(50)  NULL,
    sName                 VARCHAR(200) NULL,
    sIsin                 VARCHAR(20)  NULL,
    sCategory             VARCHAR(50)  NULL,
    sIssueType            VARCHAR(20)  NULL,
    dtOpenDateTime        DATETIME     NULL,
    dtCloseDateTime       DATETIME     NULL,
    nFloorPrice           DOUBLE       NULL,
    nCeilingPrice         DOUBLE       NULL,
    nCuttOff              DOUBLE       NULL,
    nTickPrice            DOUBLE       NULL,
    nMinBidQty            BIGINT       NULL,
    nMaxBidQty            BIGINT       NULL,
    nTradingLot           BIGINT       NULL,
    nMinValue             DOUBLE       NULL,
    nMaxValue             DOUBLE       NULL,
    nDiscountType         INT          NULL,
    nDiscountValue        DOUBLE       NULL,
    nAsbaNonAsba          INT          NULL,
    tPlusModificationFrom DATETIME     NULL,
    tPlusModificationTo   DATETIME     NULL,
    nErrorCode            INT          NULL,
    sMessage              VARCHAR(500) NULL,
    nIssueSize            BIGINT       NULL,
    nFaceValueRs          DOUBLE       NULL,
    nIPOType              INT          NULL,
    nType                 INT          NULL,
    nOfferType            INT          NULL
);

-- The investor categories of an offer at an exchange that allow UPI bids, with their bidding times (from the NSE master)
CREATE TABLE tblIPOExchangeCategory (
    sIPOCode      VARCHAR(15) NOT NULL,
    nExchangeID   INT         NOT NULL,
    sCategoryCode VARCHAR(20) NOT NULL,
    sStartTime    VARCHAR(20) NOT NULL DEFAULT '',
    sEndTime      VARCHAR(20) NOT NULL DEFAULT '',
    PRIMARY KEY (sIPOCode, nExchangeID, sCategoryCode)
);

-- ---------------------------------------------------------------- DP and UPI statuses
-- What CallNodeServiceForUPIAndDPStatus bulk-copies: the gateway's DP/UPI status of an application (both exchanges)
CREATE TABLE tbl_TempDPUPIStatusBSE (
    sScripid               VARCHAR(50)   NULL,
    nApplicationNo         DECIMAL(20,0) NULL,
    sPanNo                 VARCHAR(10)   NULL,
    SDepository            VARCHAR(10)   NULL,
    sDpid                  VARCHAR(20)   NULL,
    sClientbenfid          VARCHAR(20)   NULL,
    sAccountnumber_upiid   VARCHAR(100)  NULL,
    sDpstatus              VARCHAR(20)   NULL,
    sDpremarks             VARCHAR(500)  NULL,
    nSponsorbankpaystatus  INT           NULL,
    sSonsorbankactiontime  VARCHAR(30)   NULL,
    nSponsorbankamtblocked DECIMAL(20,2) NULL,
    sRejectreason          VARCHAR(500)  NULL,
    sErrorcode             VARCHAR(20)   NULL,
    sMessage               VARCHAR(500)  NULL
);

-- The exchange's answers kept on the bid (the columns that db/05_bids.sql lacks)
ALTER TABLE tblIPOTransaction
    ADD COLUMN IF NOT EXISTS sDPVerStatus      VARCHAR(10)  NOT NULL DEFAULT '' COMMENT 'depository verification: P pending, S success, F failed ('''' = not asked yet)',
    ADD COLUMN IF NOT EXISTS sDPVerReason      VARCHAR(500) NOT NULL DEFAULT '' COMMENT 'depository verification remark',
    ADD COLUMN IF NOT EXISTS sUPIPaymentStatus VARCHAR(10)  NOT NULL DEFAULT '' COMMENT 'UPI mandate: P pending, else the sponsor bank''s status (1 = amount blocked)',
    ADD COLUMN IF NOT EXISTS sUPIStatusReason  VARCHAR(500) NOT NULL DEFAULT '' COMMENT 'UPI mandate remark or reject reason',
    ADD COLUMN IF NOT EXISTS nUPIAmtBlocked    BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise blocked on the UPI mandate';

DELIMITER //

-- ---------------------------------------------------------------- schedules
-- A: 0 added, -1 the same schedule exists, -4 an active schedule of the operation exists, -3 the time overlaps a schedule of
-- the operation; E: 0 updated, -2 no such schedule, -4, -3 as for A; D: 0 deleted, -1 no such schedule
CREATE OR REPLACE PROCEDURE stp_IPOInsertUpdateScheduleJobs(IN p_nSchedularId INT, IN p_sScheduleType VARCHAR(20), IN p_sScheduleMode VARCHAR(20),
    IN p_nOperationType INT, IN p_sScheduleTime VARCHAR(10), IN p_sMode CHAR(1), IN p_bActive TINYINT(1), IN p_nInterval INT,
    IN p_sStartTime VARCHAR(10), IN p_sEndTime VARCHAR(10))
BEGIN
    DECLARE v_nId INT DEFAULT IF(p_sMode = 'A', 0, p_nSchedularId);
    DECLARE v_nInterval INT DEFAULT COALESCE(p_nInterval, 0);
    DECLARE v_tTime TIME DEFAULT CAST(NULLIF(TRIM(p_sScheduleTime), '') AS TIME);
    DECLARE v_tFrom TIME DEFAULT IF(v_nInterval > 0, CAST(COALESCE(p_sStartTime, '00:00:00') AS TIME), v_tTime);
    DECLARE v_tTo TIME DEFAULT IF(v_nInterval > 0, CAST(COALESCE(p_sEndTime, '00:00:00') AS TIME), v_tTime);
    DECLARE v_nResult INT DEFAULT 0;
    IF p_sMode = 'D' THEN
        DELETE FROM tblIPOScheduleJobs WHERE nSchedularId = p_nSchedularId;
        SET v_nResult = IF(ROW_COUNT() > 0, 0, -1);
    ELSEIF p_sMode = 'E' AND NOT EXISTS (SELECT 1 FROM tblIPOScheduleJobs WHERE nSchedularId = p_nSchedularId) THEN
        SET v_nResult = -2;
    ELSEIF p_sMode = 'A' AND EXISTS (SELECT 1 FROM tblIPOScheduleJobs WHERE nOperationType = p_nOperationType AND sScheduleType = p_sScheduleType
            AND sScheduleMode = p_sScheduleMode AND nInterval = v_nInterval AND sScheduleTime <=> v_tTime
            AND (v_nInterval = 0 OR (sStartTime = v_tFrom AND sEndTime = v_tTo))) THEN
        SET v_nResult = -1;
    ELSEIF COALESCE(p_bActive, 1) = 1 AND EXISTS (SELECT 1 FROM tblIPOScheduleJobs WHERE nOperationType = p_nOperationType AND bActive = 1
            AND nSchedularId <> v_nId) THEN
        SET v_nResult = -4;
    ELSEIF EXISTS (SELECT 1 FROM tblIPOScheduleJobs WHERE nOperationType = p_nOperationType AND nSchedularId <> v_nId
            AND IF(nInterval > 0, sStartTime, sScheduleTime) <= v_tTo AND v_tFrom <= IF(nInterval > 0, sEndTime, sScheduleTime)) THEN
        SET v_nResult = -3;
    ELSEIF p_sMode = 'A' THEN
        INSERT INTO tblIPOScheduleJobs (sScheduleType, sScheduleMode, nOperationType, sScheduleTime, bActive, nInterval, sStartTime, sEndTime)
        VALUES (p_sScheduleType, p_sScheduleMode, p_nOperationType, v_tTime, COALESCE(p_bActive, 1), v_nInterval,
                COALESCE(CAST(p_sStartTime AS TIME), '00:00:00'), COALESCE(CAST(p_sEndTime AS TIME), '00:00:00'));
    ELSE
        UPDATE tblIPOScheduleJobs SET sScheduleType = p_sScheduleType, sScheduleMode = p_sScheduleMode, nOperationType = p_nOperationType,
            sScheduleTime = v_tTime, bActive = COALESCE(p_bActive, 1), nInterval = v_nInterval,
            sStartTime = COALESCE(CAST(p_sStartTime AS TIME), '00:00:00'), sEndTime = COALESCE(CAST(p_sEndTime AS TIME), '00:00:00'),
            dtModifiedDate = NOW()
        WHERE nSchedularId = p_nSchedularId;
    END IF;
    SELECT v_nResult AS nResult;
END //

-- One schedule, or all of them for 0 (NULL)
CREATE OR REPLACE PROCEDURE stp_IPOGetScheduledJobs(IN p_nSchedularId INT)
BEGIN
    SELECT nSchedularId, sScheduleType, sScheduleMode, nOperationType, DATE_FORMAT(sScheduleTime, '%H:%i:%s') AS dtScheduleTime, bActive,
           nInterval, DATE_FORMAT(sStartTime, '%H:%i:%s') AS dtStartTime, DATE_FORMAT(sEndTime, '%H:%i:%s') AS dtEndTime, dtModifiedDate
    FROM tblIPOScheduleJobs
    WHERE COALESCE(p_nSchedularId, 0) = 0 OR nSchedularId = p_nSchedularId
    ORDER BY nOperationType, nSchedularId;
END //

-- ---------------------------------------------------------------- offer master
-- Merges the downloaded offers of one exchange (tmpGatewayOffer: sIPOCode, the offer's fields) into tblIPOMaster and its symbol
-- into tblIPOExchange: an offer already known by its symbol at the exchange (or by its ISIN) is updated, another one is added
-- (active, coded by its symbol); the offer's listing grows to both exchanges when it was listed on the other one
CREATE OR REPLACE PROCEDURE stp_IPOMergeGatewayOffers(IN p_nExchangeID INT)
BEGIN
    INSERT INTO tblIPOMaster (sIPOCode, sIPOName, nOfferType, nIPOType, nType, sStatus, sSeries, nFaceValueRs, nTickSize, nMarketLotBidQty,
        nMinimumLotBidQty, nTotalIssueQty, nRegistrarID, nMinPrice, nMaxPrice, dtFirstDate, dtLastDate, dtDailyStartTime, dtDailyEndTime,
        nBidPrefExchange, sISINName, nListing, sModifiedBy, dtModifiedDate)
    SELECT o.sIPOCode, o.sName, o.nOfferType, o.nIPOType, o.nType, 'A', 'EQ', o.nFaceValueRs, o.nTickSize, o.nLotSize, o.nMinLots, o.nIssueSize,
        COALESCE((SELECT r.nRegistrarID FROM tblIPORegistrarMaster r WHERE r.sRegistrarName = o.sRegistrar LIMIT 1), 0),
        o.nMinPrice, o.nMaxPrice, o.dtFirst, o.dtLast, o.sDailyStart, o.sDailyEnd, p_nExchangeID, o.sIsin, p_nExchangeID,
        'GATEWAY', NOW()
    FROM tmpGatewayOffer o
    ON DUPLICATE KEY UPDATE sIPOName = VALUES(sIPOName), nOfferType = VALUES(nOfferType), nIPOType = VALUES(nIPOType), nType = VALUES(nType),
        nFaceValueRs = VALUES(nFaceValueRs), nTickSize = VALUES(nTickSize), nMarketLotBidQty = VALUES(nMarketLotBidQty),
        nMinimumLotBidQty = VALUES(nMinimumLotBidQty), nTotalIssueQty = VALUES(nTotalIssueQty),
        nRegistrarID = IF(VALUES(nRegistrarID) > 0, VALUES(nRegistrarID), tblIPOMaster.nRegistrarID),
        nMinPrice = VALUES(nMinPrice), nMaxPrice = VALUES(nMaxPrice), dtFirstDate = VALUES(dtFirstDate), dtLastDate = VALUES(dtLastDate),
        dtDailyStartTime = VALUES(dtDailyStartTime), dtDailyEndTime = VALUES(dtDailyEndTime), sISINName = VALUES(sISINName),
        nBidPrefExchange = COALESCE(tblIPOMaster.nBidPrefExchange, VALUES(nBidPrefExchange)),
        nListing = IF(tblIPOMaster.nListing IN (0, p_nExchangeID), p_nExchangeID, 4),
        sModifiedBy = 'GATEWAY', dtModifiedDate = NOW();
    INSERT INTO tblIPOExchange (sIPOCode, nExchangeID, sExchangeCode)
    SELECT sIPOCode, p_nExchangeID, sSymbol FROM tmpGatewayOffer
    ON DUPLICATE KEY UPDATE sExchangeCode = VALUES(sExchangeCode);
END //

-- The code of the offer that a downloaded symbol/ISIN of an exchange is: known by the symbol there, else by its ISIN, else the symbol
CREATE OR REPLACE FUNCTION fnIPOGatewayOfferCode(p_nExchangeID INT, p_sSymbol VARCHAR(50), p_sIsin VARCHAR(20)) RETURNS VARCHAR(15) READS SQL DATA
    RETURN COALESCE((SELECT e.sIPOCode FROM tblIPOExchange e WHERE e.nExchangeID = p_nExchangeID AND e.sExchangeCode = p_sSymbol LIMIT 1),
                    (SELECT m.sIPOCode FROM tblIPOMaster m WHERE m.sISINName = p_sIsin AND COALESCE(p_sIsin, '') <> '' LIMIT 1),
                    LEFT(p_sSymbol, 15)) //

-- Merges the NSE offers of tbl_TempIPOMasterNSE (and their UPI categories) into the IPO master, then empties the temp tables
CREATE OR REPLACE PROCEDURE stp_IPOMasterNSE()
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpGatewayOffer;
    CREATE TEMPORARY TABLE tmpGatewayOffer AS
    SELECT fnIPOGatewayOfferCode(1, sSymbol, sIsin) AS sIPOCode, sSymbol, LEFT(COALESCE(sName, sSymbol), 100) AS sName,
        COALESCE(nOfferType, 1) AS nOfferType, COALESCE(CAST(nIPOType AS SIGNED), 1) AS nIPOType, COALESCE(nType, 1) AS nType,
        COALESCE(nFaceValueRs, 0) AS nFaceValueRs, COALESCE(nTickSize, 0) AS nTickSize, COALESCE(nLotSize, 0) AS nLotSize,
        GREATEST(1, CEIL(COALESCE(nMinBidQuantity, 0) / GREATEST(COALESCE(nLotSize, 1), 1))) AS nMinLots, COALESCE(nIssueSize, 0) AS nIssueSize,
        sRegistrar, nMinPrice, nMaxPrice,
        TIMESTAMP(DATE(dtBiddingStartDate), COALESCE(TIME(dtDailyStartTime), '00:00:00')) AS dtFirst,
        TIMESTAMP(DATE(dtBiddingEndDate), COALESCE(TIME(dtDailyEndTime), '23:59:59')) AS dtLast,
        COALESCE(DATE_FORMAT(dtDailyStartTime, '%H:%i'), '') AS sDailyStart, COALESCE(DATE_FORMAT(dtDailyEndTime, '%H:%i'), '') AS sDailyEnd,
        COALESCE(sIsin, '') AS sIsin
    FROM tbl_TempIPOMasterNSE
    WHERE COALESCE(sSymbol, '') <> '' AND dtBiddingStartDate IS NOT NULL AND dtBiddingEndDate IS NOT NULL;
    CALL stp_IPOMergeGatewayOffers(1);
    DELETE c FROM tblIPOExchangeCategory c JOIN tmpGatewayOffer o ON o.sIPOCode = c.sIPOCode WHERE c.nExchangeID = 1;
    INSERT IGNORE INTO tblIPOExchangeCategory (sIPOCode, nExchangeID, sCategoryCode, sStartTime, sEndTime)
    SELECT o.sIPOCode, 1, d.sCode, COALESCE(d.dtStartTime, ''), COALESCE(d.dtEndTime, '')
    FROM tbl_TempIPOMasterNSECategoryDetails d JOIN tmpGatewayOffer o ON o.sSymbol = d.sSymbol
    WHERE COALESCE(d.sCode, '') <> '';
    DELETE FROM tbl_TempIPOMasterNSE;
    DELETE FROM tbl_TempIPOMasterNSECategoryDetails;
    DROP TEMPORARY TABLE tmpGatewayOffer;
END //

-- Merges the BSE offers of tbl_TempIPOMasterBSE into the IPO master (lots and bid quantities in shares, prices in rupees), then empties it
CREATE OR REPLACE PROCEDURE stp_IPOMasterBSE()
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpGatewayOffer;
    CREATE TEMPORARY TABLE tmpGatewayOffer AS
    SELECT fnIPOGatewayOfferCode(3, sSymbol, sIsin) AS sIPOCode, sSymbol, LEFT(COALESCE(sName, sSymbol), 100) AS sName,
        COALESCE(nOfferType, 1) AS nOfferType, COALESCE(nIPOType, 1) AS nIPOType, COALESCE(nType, 1) AS nType,
        COALESCE(nFaceValueRs, 0) AS nFaceValueRs, COALESCE(nTickPrice, 0) AS nTickSize, COALESCE(nTradingLot, 0) AS nLotSize,
        GREATEST(1, CEIL(COALESCE(nMinBidQty, 0) / GREATEST(COALESCE(nTradingLot, 1), 1))) AS nMinLots, COALESCE(nIssueSize, 0) AS nIssueSize,
        CAST(NULL AS CHAR(200)) AS sRegistrar, nFloorPrice AS nMinPrice, nCeilingPrice AS nMaxPrice, dtOpenDateTime AS dtFirst, dtCloseDateTime AS dtLast,
        DATE_FORMAT(dtOpenDateTime, '%H:%i') AS sDailyStart, DATE_FORMAT(dtCloseDateTime, '%H:%i') AS sDailyEnd, COALESCE(sIsin, '') AS sIsin
    FROM tbl_TempIPOMasterBSE
    WHERE COALESCE(sSymbol, '') <> '' AND dtOpenDateTime IS NOT NULL AND dtCloseDateTime IS NOT NULL AND COALESCE(nErrorCode, 0) = 0;
    CALL stp_IPOMergeGatewayOffers(3);
    DELETE FROM tbl_TempIPOMasterBSE;
    DROP TEMPORARY TABLE tmpGatewayOffer;
END //

-- The master data that the service caches: 1 the active offers, their exchange symbols and UPI categories; 2 the exchanges
CREATE OR REPLACE PROCEDURE stp_IPOGetMasters(IN p_nCacheItemId INT)
BEGIN
    IF p_nCacheItemId = 1 THEN
        SELECT sIPOCode, sIPOName, nOfferType, nIPOType, nType, sSeries, nFaceValueRs, nTickSize, nMarketLotBidQty, nMinimumLotBidQty,
               nMinPrice, nMaxPrice, dtFirstDate, dtLastDate, dtDailyStartTime, dtDailyEndTime, nBidPrefExchange, sISINName, nListing
        FROM tblIPOMaster WHERE sStatus = 'A' ORDER BY sIPOCode;
        SELECT e.sIPOCode, e.nExchangeID, x.sExchangeName, e.sExchangeCode
        FROM tblIPOExchange e JOIN tblIPOMaster m ON m.sIPOCode = e.sIPOCode JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
        WHERE m.sStatus = 'A' ORDER BY e.sIPOCode, e.nExchangeID;
        SELECT c.sIPOCode, c.nExchangeID, c.sCategoryCode, c.sStartTime, c.sEndTime
        FROM tblIPOExchangeCategory c JOIN tblIPOMaster m ON m.sIPOCode = c.sIPOCode
        WHERE m.sStatus = 'A' ORDER BY c.sIPOCode, c.nExchangeID, c.sCategoryCode;
    ELSEIF p_nCacheItemId = 2 THEN
        CALL stp_IPOGetExchangeList();
    END IF;
END //

-- ---------------------------------------------------------------- the exchange's answers on the bids
-- The answer of the exchange to a bid sent (bidEntry): P new bid accepted, M modification accepted, REJ rejected. The bid is
-- no longer parked; an accepted bid stays pending (live at the exchange: its lines carry the bid ids), a rejected new bid is
-- rejected (a rejected modification leaves the bid as it stood at the exchange); each line (bidNo) keeps its bid id or error
CREATE OR REPLACE PROCEDURE stp_IPOUpdateTransactionDetails(IN p_nTransactionNo INT, IN p_sStatus VARCHAR(5), IN p_sExchangeOk CHAR(1),
    IN p_sDPVerStatus VARCHAR(10), IN p_sDPVerReason VARCHAR(500), IN p_sUPIPaymentStatus VARCHAR(10), IN p_sUPIStatusReason VARCHAR(500),
    IN p_nUPIAmtBlocked INT, IN p_sBidXml TEXT, IN p_nRevisionNo INT)
BEGIN
    DECLARE v_nLines INT DEFAULT ExtractValue(p_sBidXml, 'count(/BidDetails/Details)');
    DECLARE i INT DEFAULT 1;
    DECLARE v_sPath VARCHAR(50);
    WHILE i <= v_nLines DO
        SET v_sPath = CONCAT('/BidDetails/Details[', i, ']/');
        UPDATE tblIPOBidDetails
        SET sBidId = IF(ExtractValue(p_sBidXml, CONCAT(v_sPath, 'status')) = 'true', ExtractValue(p_sBidXml, CONCAT(v_sPath, 'bidRefNo')), sBidId),
            sErrorText = LEFT(ExtractValue(p_sBidXml, CONCAT(v_sPath, 'error')), 500)
        WHERE nTransactionNo = p_nTransactionNo AND nBidLineNo = CAST(ExtractValue(p_sBidXml, CONCAT(v_sPath, 'bidNo')) AS SIGNED);
        SET i = i + 1;
    END WHILE;
    UPDATE tblIPOTransaction
    SET nBidStatus = IF(p_sStatus = 'REJ' AND COALESCE(p_nRevisionNo, 0) = 0, 4, nBidStatus), bParkedOrder = 0,
        sDPVerStatus = COALESCE(p_sDPVerStatus, ''), sDPVerReason = COALESCE(p_sDPVerReason, ''),
        sUPIPaymentStatus = IF(nPaymentMode = 4, COALESCE(p_sUPIPaymentStatus, ''), ''), sUPIStatusReason = COALESCE(p_sUPIStatusReason, ''),
        nUPIAmtBlocked = COALESCE(p_nUPIAmtBlocked, 0) * 100, dtModifiedDate = NOW()
    WHERE nTransactionNo = p_nTransactionNo;
    SELECT ROW_COUNT() AS nUpdated;
END //

-- The bids at the exchange whose DP verification or UPI mandate is still open: the offer's symbol at the bid's exchange and
-- the application number
CREATE OR REPLACE PROCEDURE stp_IPOFetchUPIStatus()
BEGIN
    SELECT e.sExchangeCode, CAST(t.nApplicationNo AS DECIMAL(20,0)) AS nApplicationNo
    FROM tblIPOTransaction t JOIN tblIPOExchange e ON e.sIPOCode = t.sIPOCode AND e.nExchangeID = t.nExchange
    WHERE t.nBidStatus IN (1, 2) AND t.bParkedOrder = 0
      AND EXISTS (SELECT 1 FROM tblIPOBidDetails d WHERE d.nTransactionNo = t.nTransactionNo AND d.sBidId NOT IN ('', '0'))
      AND (t.sDPVerStatus IN ('', 'P') OR (t.nPaymentMode = 4 AND t.sUPIPaymentStatus IN ('', 'P')))
    ORDER BY e.sExchangeCode, t.nApplicationNo;
END //

-- Stores the pulled DP and UPI statuses (tbl_TempDPUPIStatusBSE) on the bids of that exchange, then drops those rows
CREATE OR REPLACE PROCEDURE stp_IPOUpdateDPPayStatusUsingScheduler(IN p_nExchange INT)
BEGIN
    UPDATE tblIPOTransaction t
    JOIN tblIPOExchange e ON e.sIPOCode = t.sIPOCode AND e.nExchangeID = t.nExchange
    JOIN tbl_TempDPUPIStatusBSE s ON s.sScripid = e.sExchangeCode AND s.nApplicationNo = t.nApplicationNo
    SET t.sDPVerStatus = CASE UPPER(COALESCE(s.sDpstatus, '')) WHEN 'SUCCESS' THEN 'S' WHEN 'FAILED' THEN 'F' WHEN 'PENDING' THEN 'P'
                                                               WHEN '' THEN t.sDPVerStatus ELSE UPPER(s.sDpstatus) END,
        t.sDPVerReason = COALESCE(s.sDpremarks, t.sDPVerReason),
        t.sUPIPaymentStatus = IF(t.nPaymentMode = 4 AND s.nSponsorbankpaystatus IS NOT NULL, CAST(s.nSponsorbankpaystatus AS CHAR), t.sUPIPaymentStatus),
        t.nUPIAmtBlocked = IF(t.nPaymentMode = 4 AND s.nSponsorbankamtblocked IS NOT NULL, ROUND(s.nSponsorbankamtblocked * 100), t.nUPIAmtBlocked),
        t.sUPIStatusReason = IF(t.nPaymentMode = 4, COALESCE(NULLIF(s.sRejectreason, ''), s.sMessage, t.sUPIStatusReason), t.sUPIStatusReason),
        t.dtModifiedDate = NOW()
    WHERE t.nExchange = p_nExchange AND COALESCE(s.sErrorcode, '') IN ('', '0');
    SELECT ROW_COUNT() AS nUpdated;
    DELETE s FROM tbl_TempDPUPIStatusBSE s
    WHERE EXISTS (SELECT 1 FROM tblIPOExchange e WHERE e.nExchangeID = p_nExchange AND e.sExchangeCode = s.sScripid);
END //

-- ---------------------------------------------------------------- parked bids
-- The parked bids, one row a bid line: Action N new (no line at the exchange yet) or M modification; nBidPrefExchange and
-- nExchange the bid's exchange; nPaymentMode in the sender's codes (1 ASBA, 4 UPI); sClientTypeCode the client type's code at
-- that exchange; nPrice in paise
CREATE OR REPLACE PROCEDURE stp_GetParkedOrders()
BEGIN
    SELECT t.nTransactionNo, t.nExchange AS nBidPrefExchange,
           IF(EXISTS (SELECT 1 FROM tblIPOBidDetails x WHERE x.nTransactionNo = t.nTransactionNo AND x.sBidId NOT IN ('', '0')), 'M', 'N') AS Action,
           t.nExchange, e.nExchangeID, e.sExchangeCode, t.sFName, t.sLName, t.sClientId AS sLoginUserId,
           IF(t.nPaymentMode = 4, 4, 1) AS nPaymentMode,
           COALESCE((SELECT NULLIF(c.sIPOExchCode, '') FROM tblIPOClientTypeExchangeCode c WHERE c.sClientTypeCode = t.sClientTypeCode
                     AND c.nExchangeID = t.nExchange AND c.bCounter = 0 LIMIT 1), t.sClientTypeCode) AS sClientTypeCode,
           t.sDPId, t.sBeneficiaryId, t.sPAN, t.sUPIId, t.sASBABankCode, t.sASBALocationCode, t.sASBAAccountNumber,
           d.sBidId, d.nQuantity, d.nPrice, d.sBidCutOffFlag, m.sSeries, m.nGenerateManualAppNo, t.nApplicationNo, t.nRevisionNo
    FROM tblIPOTransaction t
    JOIN tblIPOBidDetails d ON d.nTransactionNo = t.nTransactionNo
    JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
    JOIN tblIPOExchange e ON e.sIPOCode = t.sIPOCode AND e.nExchangeID = t.nExchange
    WHERE t.bParkedOrder = 1 AND t.nBidStatus = 1
    ORDER BY t.nTransactionNo, d.nBidLineNo;
END //

-- The application number that the exchange gave a parked bid
CREATE OR REPLACE PROCEDURE stp_UpdatePrkOrdAplication(IN p_nApplicationNo INT, IN p_nTransactionNo INT)
BEGIN
    UPDATE tblIPOTransaction SET nApplicationNo = p_nApplicationNo, dtModifiedDate = NOW() WHERE nTransactionNo = p_nTransactionNo;
END //

DELIMITER ;
