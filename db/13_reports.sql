-- Reports (J69-J72): the TRS (transaction registration slip) of a bid and the report data sets of the back office.
-- Reads the bids through the order book's view and filter (06_orders.sql), their exports and allotments (08_exports.sql),
-- the client record (e-mail, 06_orders.sql) and the bond bids (09_bonds.sql). Bids keep paise; the reports show rupees.
-- Filters common to the reports: a NULL or empty argument means "any"; dates are dd/mm/yyyy; a login group other than ''
-- sees only the bids of its group (the trading member's logins, group '', see all); the client search flag is 0 all
-- clients, 1 registered clients only, 2 walk-in clients only; an offer type of 0 means any.

-- The admin categories (dealers, branches, sub-brokers...) of a member (sLoginGroupId, '' = the trading member) and the
-- category of each back-office user
CREATE TABLE IF NOT EXISTS tblWAAdminCategory (
    nAdminCategoryId   INT          NOT NULL PRIMARY KEY,
    sAdminCategoryName VARCHAR(50)  NOT NULL,
    sLoginGroupId      VARCHAR(20)  NOT NULL DEFAULT ''
);
ALTER TABLE tblWAAdminUser ADD COLUMN IF NOT EXISTS nAdminCategoryId INT NOT NULL DEFAULT 0 COMMENT 'tblWAAdminCategory; 0 = none';

DELIMITER //

-- ---------------------------------------------------------------- TRS (J69)

-- The TRS of one bid: the bid of the client (registered: client id and group; walk-in: the client id or PAN of the bid) in
-- the offer, or, with a search mode other than 0, the bid of the application number given. p_bOFS 1 = offers for sale
-- only, 0 = the other offers. The revision given must be the bid's own (NULL or below 0 = any).
-- T0 the header from the order book's row of the bid (sEmail: the client's e-mail, GZip-compressed), T1 a row a bid line;
-- no bid: T0 with one column Error
CREATE OR REPLACE PROCEDURE stp_IPOTRSDetails(IN p_sGroupId VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_bIsWalkin TINYINT(1),
    IN p_sIPOCode VARCHAR(15), IN p_nRevision INT, IN p_nSearchMode INT, IN p_sApplicationNo VARCHAR(20), IN p_bOFS TINYINT(1))
BEGIN
    DECLARE v_nTransactionNo INT DEFAULT NULL;
    SELECT MAX(t.nTransactionNo) INTO v_nTransactionNo
    FROM tblIPOTransaction t JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
    WHERE t.sIPOCode = p_sIPOCode AND (m.nOfferType = 3) = (p_bOFS = 1)
      AND (IFNULL(p_nRevision, -1) < 0 OR t.nRevisionNo = p_nRevision)
      AND IF(IFNULL(p_nSearchMode, 0) <> 0,
             CAST(t.nApplicationNo AS CHAR) = IFNULL(p_sApplicationNo, ''),
             IF(IFNULL(p_bIsWalkin, 0) = 1,
                t.bManualClient = 1 AND (t.sClientId = p_sClientId OR t.sPAN = p_sClientId),
                t.bManualClient = 0 AND t.sClientId = p_sClientId AND t.sGroupId = IFNULL(p_sGroupId, '')));
    IF v_nTransactionNo IS NULL THEN
        SELECT 'No bid found for the TRS' AS Error;
    ELSE
        SELECT v.nApplicationNo, v.nRevisionNo, IF(v.nRevisionNo = 0, 'Original', CONCAT('Revision ', v.nRevisionNo)) AS sRevisionNo,
               IFNULL(v.sPaymentMode, '') AS sPaymentMode, v.sChequeNo, v.sPGRefNo,
               IF(v.bManualClient = 1 AND v.ClientId = '', v.sPAN, v.ClientId) AS sUserId, v.GroupId AS sGroupId,
               v.sClientName AS sUserName, v.sPAN, v.sAddress1 AS sAddress,
               DATE_FORMAT(IFNULL(t.dtModifiedDate, t.dtBidDate), '%d-%b-%Y %H:%i:%s') AS sDate, v.sIPOCode, v.sIPOName,
               m.nFaceValueRs, IFNULL(v.ExchangeName, '') AS sExchangeName, v.sBeneficiaryId, v.sDPId,
               IFNULL(v.AppCategoryName, '') AS sAppCategoryDesc, IF(t.bCutOffFlag = 1, 'Cut-off', 'Price') AS sBidType,
               v.nMarginAmount, IFNULL(v.bEmailId, X'') AS sEmail,
               IFNULL(b.sBankName, v.sASBABankCode) AS sBankName, IFNULL(ct.sCityDesc, v.sASBALocationCode) AS sCityDesc,
               v.sASBABranchName, v.sASBAAccountNumber
        FROM vwIPOOrderBook v
        JOIN tblIPOTransaction t ON t.nTransactionNo = v.nTransactionNo
        JOIN tblIPOMaster m ON m.sIPOCode = v.sIPOCode
        LEFT JOIN tblIPOBankMaster b ON b.sBankId = v.sASBABankCode
        LEFT JOIN tblWACityMaster ct ON ct.sCityCode = v.sASBALocationCode
        WHERE v.nTransactionNo = v_nTransactionNo;
        SELECT IF(d.sBidId IN ('', '0'), '-', d.sBidId) AS sBidId, d.nQuantity,
               IF(d.sBidCutOffFlag = 'Y', 'Cut-off', CAST(d.nPrice / 100 AS DECIMAL(20,2))) AS nPrice,
               CAST(d.nQuantity * d.nPrice / 100 AS DECIMAL(20,2)) AS nValue, d.sErrorText AS sErrorCode
        FROM tblIPOBidDetails d WHERE d.nTransactionNo = v_nTransactionNo ORDER BY d.nBidLineNo;
    END IF;
END //

-- The TRS of an IPO or FPO bid (see stp_IPOTRSDetails)
CREATE OR REPLACE PROCEDURE stp_IPOGetTRSDetails(IN p_sGroupId VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_bIsWalkin TINYINT(1),
    IN p_sIPOCode VARCHAR(15), IN p_nRevision INT, IN p_nSearchMode INT, IN p_sApplicationNo VARCHAR(20))
    CALL stp_IPOTRSDetails(p_sGroupId, p_sClientId, p_bIsWalkin, p_sIPOCode, p_nRevision, p_nSearchMode, p_sApplicationNo, 0) //

-- The TRS of an offer-for-sale bid (see stp_IPOTRSDetails)
CREATE OR REPLACE PROCEDURE stp_IPOGetTRSDetailsForOFS(IN p_sGroupId VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_bIsWalkin TINYINT(1),
    IN p_sIPOCode VARCHAR(15), IN p_nRevision INT, IN p_nSearchMode INT, IN p_sApplicationNo VARCHAR(20))
    CALL stp_IPOTRSDetails(p_sGroupId, p_sClientId, p_bIsWalkin, p_sIPOCode, p_nRevision, p_nSearchMode, p_sApplicationNo, 1) //

-- ---------------------------------------------------------------- report data sets (J72)

-- The bids of the reports' filters into the temporary table ttReportBid, a row a bid of the order book (vwIPOOrderBook)
-- picked by its filter stp_IPOOrderBookFilter: offer, exchange (id or name), bid status (1-4, else all), sub-broker (flag 1:
-- the sub-broker code, or the bids entered by the sub-broker's id), application number, with p_bClient the client's own bids
-- (client id and group), the login group's bids, offer type; then the clients of the client search flag and the bid dates
-- (dd/mm/yyyy). With the report's names: prices and amounts in rupees, the admin category of the back-office user who entered it
CREATE OR REPLACE PROCEDURE stp_IPOReportBids(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(20), IN p_sBidStatus VARCHAR(5),
    IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20), IN p_bClient TINYINT(1),
    IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_nOfferType INT, IN p_nClientSearchFlag INT,
    IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20))
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, p_sExchange, p_sBidStatus, NULL, NULL, 0, p_sClientId, IFNULL(p_sGroupId, ''), NULL, p_nSubBrokFlag,
                                p_sSubBrokerId, p_sSubBrokerCode, p_sApplnNo, NULL, p_sLoginGroupId, p_bClient, p_nOfferType, NULL);
    CREATE OR REPLACE TEMPORARY TABLE ttReportBid AS
        SELECT v.nTransactionNo, v.sIPOCode, v.sIPOName, v.nApplicationNo, v.ClientId AS sClientId, v.GroupId AS sGroupId, v.sClientName,
               v.sPAN, t.bAdminUser, v.sEnteredByClientId, v.sBranchCode, v.sSubBrokerCode,
               IFNULL(v.AppCategoryName, '') AS sAppCategoryDesc, IFNULL(v.ExchangeName, '') AS sExchangeName, v.sPaymentMode, v.nBidStatus,
               v.sBidStatusDesc, t.sBidStatus AS sExchangeStatus, v.nRevisionNo, t.nQuantity, t.nPrice / 100 AS nPrice,
               v.nBidAmountPaise / 100 AS nBidAmount, v.sPGRefNo, v.sExportStatus, v.dtBidDateTime AS dtBidDate, t.dtModifiedDate,
               t.sModifiedBy, t.nAllotedQty, t.nAllotedPrice / 100 AS nAllotedPrice, t.nRefundAmount / 100 AS nRefundAmount,
               t.dtAllotmentDate, IFNULL(u.nAdminCategoryId, 0) AS nAdminCategoryId
        FROM tmpIPOOrderBookFilter f
        JOIN vwIPOOrderBook v ON v.nTransactionNo = f.nTransactionNo
        JOIN tblIPOTransaction t ON t.nTransactionNo = f.nTransactionNo
        LEFT JOIN tblWAAdminUser u ON t.bAdminUser = 1 AND u.sAdminUserId = t.sEnteredByClientId
        WHERE (IFNULL(p_nClientSearchFlag, 0) = 0 OR v.bManualClient = IF(p_nClientSearchFlag = 2, 1, 0))
          AND (IFNULL(p_sFromDate, '') = '' OR DATE(v.dtBidDateTime) >= fnIPOExportDate(p_sFromDate))
          AND (IFNULL(p_sToDate, '') = '' OR DATE(v.dtBidDateTime) <= fnIPOExportDate(p_sToDate));
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- The bids modified or rejected, with the reasons: status M = modified (revision above 0), R = rejected (bid rejected or a
-- line with an exchange error), else both. Client: only the client's own bids (client id and group); manual client:
-- walk-in bids only. Sub-broker flag 1: the bids of the sub-broker code, or entered by the sub-broker's id. A non-admin login
-- sees only the bids that it entered. T0 a row a bid
CREATE OR REPLACE PROCEDURE stp_IPOGetModificationRejectionReport(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(20), IN p_sStatus VARCHAR(5),
    IN p_bClient TINYINT(1), IN p_bManualClient TINYINT(1), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sFromDate VARCHAR(20),
    IN p_sToDate VARCHAR(20), IN p_nSubBrokFlag INT, IN p_sSubBroker VARCHAR(20), IN p_bAdminUser TINYINT(1), IN p_sLoginUserId VARCHAR(20),
    IN p_sLoginGroupId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_nOfferType INT)
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, p_sExchange, NULL, p_nSubBrokFlag, p_sSubBroker, p_sSubBrokerCode, NULL, p_bClient, p_sClientId, p_sGroupId,
                           p_sLoginGroupId, p_nOfferType, IF(IFNULL(p_bManualClient, 0) = 1, 2, 0), p_sFromDate, p_sToDate);
    SELECT * FROM (
        SELECT r.sIPOCode, r.sIPOName, r.nApplicationNo, r.sClientId, r.sGroupId, r.sClientName, r.sPAN, r.sExchangeName,
               r.sPaymentMode, r.sBidStatusDesc, r.nRevisionNo, r.nBidAmount, r.dtBidDate, r.dtModifiedDate, r.sModifiedBy,
               CASE WHEN r.nBidStatus = 4 OR EXISTS (SELECT 1 FROM tblIPOBidDetails d WHERE d.nTransactionNo = r.nTransactionNo AND d.sErrorText <> '')
                    THEN 'R' ELSE 'M' END AS sStatus,
               IFNULL((SELECT GROUP_CONCAT(d.sErrorText ORDER BY d.nBidLineNo SEPARATOR '; ') FROM tblIPOBidDetails d
                       WHERE d.nTransactionNo = r.nTransactionNo AND d.sErrorText <> ''), '') AS sReason
        FROM ttReportBid r
        WHERE (IFNULL(p_bAdminUser, 1) = 1 OR r.sEnteredByClientId = p_sLoginUserId)
    ) x
    WHERE (x.nRevisionNo > 0 OR x.sStatus = 'R')
      AND (IFNULL(p_sStatus, '') = '' OR x.sStatus = p_sStatus OR (p_sStatus = 'M' AND x.nRevisionNo > 0))
    ORDER BY x.sIPOCode, x.nApplicationNo;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- The bids with their allotment: status A = allotted (some shares), N = not allotted (none), P = allotment pending, else all.
-- Client: only the client's own bids; retail client / walk-in client: which clients to take (neither = both).
-- Allocation number: one application number. T0 a row a bid (rupees)
CREATE OR REPLACE PROCEDURE stp_IPOGetAllocationReport(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(20), IN p_sStatus VARCHAR(5),
    IN p_bClient TINYINT(1), IN p_bRetailClient TINYINT(1), IN p_bWalkinClient TINYINT(1), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20),
    IN p_sAllocationNo VARCHAR(20), IN p_nOfferType INT)
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, p_sExchange, NULL, 0, NULL, NULL, p_sAllocationNo, p_bClient, p_sClientId, p_sGroupId, p_sLoginGroupId,
                           p_nOfferType, IF(IFNULL(p_bRetailClient, 0) = IFNULL(p_bWalkinClient, 0), 0, IF(p_bWalkinClient = 1, 2, 1)),
                           p_sFromDate, p_sToDate);
    SELECT r.sIPOCode, r.sIPOName, r.nApplicationNo, r.sClientId, r.sGroupId, r.sClientName, r.sPAN, r.sExchangeName, r.sAppCategoryDesc,
           r.sPaymentMode, r.sBidStatusDesc, r.nQuantity AS nAppliedQty, r.nPrice AS nAppliedPrice, r.nBidAmount,
           IFNULL(r.nAllotedQty, 0) AS nAllotedQty, IFNULL(r.nAllotedPrice, 0) AS nAllotedPrice,
           IFNULL(r.nAllotedQty * r.nAllotedPrice, 0) AS nAllotedAmount, IFNULL(r.nRefundAmount, 0) AS nRefundAmount,
           CASE WHEN r.nAllotedQty IS NULL THEN 'Pending' WHEN r.nAllotedQty > 0 THEN 'Allotted' ELSE 'Not allotted' END AS sAllotmentStatus,
           r.dtAllotmentDate
    FROM ttReportBid r
    WHERE CASE IFNULL(p_sStatus, '') WHEN 'A' THEN r.nAllotedQty > 0 WHEN 'N' THEN r.nAllotedQty = 0
                                     WHEN 'P' THEN r.nAllotedQty IS NULL ELSE 1 END
    ORDER BY r.sIPOCode, r.nApplicationNo;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- What happened to the bids, one row a step of the bid log (placed A, modified M, re-priced P, cancelled C...) dated from/to:
-- status = the bid's status (1-4, else all); client: the client's own; manual client: walk-in bids only
CREATE OR REPLACE PROCEDURE stp_IPOGetTradeHistory(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(20), IN p_sStatus VARCHAR(5),
    IN p_bClient TINYINT(1), IN p_bManualClient TINYINT(1), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20))
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, p_sExchange, p_sStatus, 0, NULL, NULL, NULL, p_bClient, p_sClientId, p_sGroupId, NULL, 0,
                           IF(IFNULL(p_bManualClient, 0) = 1, 2, 0), NULL, NULL);
    SELECT r.sIPOCode, r.sIPOName, r.nApplicationNo, r.sClientId, r.sGroupId, r.sClientName, r.sExchangeName, r.sPaymentMode,
           l.nRevisionNo, CASE l.sAction WHEN 'A' THEN 'Added' WHEN 'M' THEN 'Modified' WHEN 'P' THEN 'Re-priced' WHEN 'C' THEN 'Cancelled'
                                         WHEN 'D' THEN 'Delete requested' WHEN 'DP' THEN 'DP modified' ELSE l.sAction END AS sAction,
           IFNULL(s.sBidStatusDesc, '') AS sBidStatusDesc, l.nAmountToPay / 100 AS nAmount, l.sPGRefNo, l.sLoginUserId, l.dtLogDate
    FROM tblIPOTransactionLog l
    JOIN ttReportBid r ON r.nTransactionNo = l.nTransactionNo
    LEFT JOIN tblIPOOrderStatusMaster s ON s.nBidStatus = l.nBidStatus
    WHERE (IFNULL(p_sFromDate, '') = '' OR DATE(l.dtLogDate) >= fnIPOExportDate(p_sFromDate))
      AND (IFNULL(p_sToDate, '') = '' OR DATE(l.dtLogDate) <= fnIPOExportDate(p_sToDate))
    ORDER BY r.sIPOCode, r.nApplicationNo, l.nLogId;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- Bid count by branch (report type BIDWISE_FUND: one row a bid with its funds, by branch). T0
CREATE OR REPLACE PROCEDURE stp_IPOGetBranchwiseReport(IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(5), IN p_nClientSearchFlag INT,
    IN p_sLoggedInUserId VARCHAR(20), IN p_sLoggedInGroupId VARCHAR(20), IN p_sReportType VARCHAR(20), IN p_sOfferType VARCHAR(5))
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, NULL, p_sBidStatus, 0, NULL, NULL, NULL, 0, NULL, NULL, p_sLoggedInGroupId,
                           CAST(NULLIF(p_sOfferType, '') AS SIGNED), p_nClientSearchFlag, NULL, NULL);
    IF IFNULL(p_sReportType, '') = 'BIDWISE_FUND' THEN
        SELECT sBranchCode, sIPOCode, nApplicationNo, sClientId, sGroupId, sClientName, sPaymentMode, sBidStatusDesc, nBidAmount, sPGRefNo
        FROM ttReportBid ORDER BY sBranchCode, sIPOCode, nApplicationNo;
    ELSE
        SELECT sBranchCode, COUNT(*) AS nBidCount, SUM(nQuantity) AS nQuantity, SUM(nBidAmount) AS nBidAmount
        FROM ttReportBid GROUP BY sBranchCode ORDER BY sBranchCode;
    END IF;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- Post-issue modifications: the bids of the offer with a post-issue modification (exchange status PIMR); report type
-- COUNT: their count by exchange. T0
CREATE OR REPLACE PROCEDURE stp_IPOGetPIModificationReport(IN p_sIPOCode VARCHAR(15), IN p_nClientSearchFlag INT, IN p_sLoggedInUserId VARCHAR(20),
    IN p_sLoggedInGroupId VARCHAR(20), IN p_sReportType VARCHAR(20))
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, NULL, NULL, 0, NULL, NULL, NULL, 0, NULL, NULL, p_sLoggedInGroupId, 0, p_nClientSearchFlag, NULL, NULL);
    IF IFNULL(p_sReportType, '') = 'COUNT' THEN
        SELECT sExchangeName, COUNT(*) AS nBidCount, SUM(nBidAmount) AS nBidAmount FROM ttReportBid
        WHERE sExchangeStatus = 'PIMR' GROUP BY sExchangeName ORDER BY sExchangeName;
    ELSE
        SELECT sIPOCode, nApplicationNo, sClientId, sGroupId, sClientName, sExchangeName, nRevisionNo, nQuantity, nPrice, nBidAmount,
               sExportStatus, dtModifiedDate, sModifiedBy
        FROM ttReportBid WHERE sExchangeStatus = 'PIMR' ORDER BY sIPOCode, nApplicationNo;
    END IF;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- Bid lines by export file (report type BIDWISE_FUND: one row a bid line exported). T0
CREATE OR REPLACE PROCEDURE stp_IPOGetExportwiseReport(IN p_sIPOCode VARCHAR(15), IN p_nClientSearchFlag INT, IN p_sLoggedInUserId VARCHAR(20),
    IN p_sLoggedInGroupId VARCHAR(20), IN p_sReportType VARCHAR(20), IN p_sOfferType VARCHAR(5))
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, NULL, NULL, 0, NULL, NULL, NULL, 0, NULL, NULL, p_sLoggedInGroupId,
                           CAST(NULLIF(p_sOfferType, '') AS SIGNED), p_nClientSearchFlag, NULL, NULL);
    IF IFNULL(p_sReportType, '') = 'BIDWISE_FUND' THEN
        SELECT x.sExportFileName, r.sIPOCode, r.nApplicationNo, r.sClientId, r.sClientName, x.sBidStatus, x.nQuantity, x.nPrice / 100 AS nPrice,
               x.nQuantity * x.nPrice / 100 AS nAmount, x.sExportedBy, x.dtExportDate
        FROM tblIPOExportInfo x JOIN ttReportBid r ON r.nTransactionNo = x.nTransactionNo
        ORDER BY x.sExportFileName, r.nApplicationNo;
    ELSE
        SELECT x.sExportFileName, MAX(e.sExchangeName) AS sExchangeName, COUNT(DISTINCT x.nTransactionNo) AS nBidCount,
               COUNT(*) AS nBidLineCount, SUM(x.nQuantity * x.nPrice) / 100 AS nAmount, MAX(x.sExportedBy) AS sExportedBy,
               MAX(x.dtExportDate) AS dtExportDate
        FROM tblIPOExportInfo x JOIN ttReportBid r ON r.nTransactionNo = x.nTransactionNo
        LEFT JOIN tblIPOExchangeMaster e ON e.nExchangeID = x.nExchangeID
        GROUP BY x.sExportFileName ORDER BY MAX(x.dtExportDate), x.sExportFileName;
    END IF;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- The funds of each bid: the amount blocked, the PowerGate reference and the client's IPO (product 7) balance.
-- IPO search flag 0 = the offer given, else every offer; client search flag 3 = the client given (client id, group);
-- application number 0 = any. T0 a row a bid
CREATE OR REPLACE PROCEDURE stp_IPOGetBidwiseClientFundReport(IN p_nIPOSearchFlag INT, IN p_sIPOCode VARCHAR(15), IN p_nClientSearchFlag INT,
    IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_nApplicationNo BIGINT, IN p_sLoggedInUserId VARCHAR(20),
    IN p_sLoggedInGroupId VARCHAR(20), IN p_nOfferType INT)
BEGIN
    CALL stp_IPOReportBids(IF(IFNULL(p_nIPOSearchFlag, 0) = 0, p_sIPOCode, NULL), NULL, NULL, 0, NULL, NULL, NULLIF(p_nApplicationNo, 0),
                           IF(p_nClientSearchFlag = 3, 1, 0), p_sClientId, p_sGroupId, p_sLoggedInGroupId, p_nOfferType,
                           IF(p_nClientSearchFlag IN (1, 2), p_nClientSearchFlag, 0), NULL, NULL);
    SELECT r.sIPOCode, r.sIPOName, r.nApplicationNo, r.sClientId, r.sGroupId, r.sClientName, r.sPaymentMode, r.sBidStatusDesc,
           r.nBidAmount AS nBlockedAmount, r.sPGRefNo,
           IFNULL((SELECT SUM(g.nAmount) FROM tblPGTransaction g WHERE g.sClientId = r.sClientId AND g.sGroupId = r.sGroupId
                   AND g.nProductCode = 7), 0) / 100 AS nIPOBalance
    FROM ttReportBid r
    ORDER BY r.sIPOCode, r.nApplicationNo;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- Bid count by the back-office user who entered the bids (admin category 0 = any; report type BIDWISE_FUND: one row a bid). T0
CREATE OR REPLACE PROCEDURE stp_IPOGetAdminWiseReport(IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(5), IN p_nClientSearchFlag INT,
    IN p_sLoggedInUserId VARCHAR(20), IN p_sLoggedInGroupId VARCHAR(20), IN p_nAdminCategoryId INT, IN p_sReportType VARCHAR(20), IN p_nOfferType INT)
BEGIN
    CALL stp_IPOReportBids(p_sIPOCode, NULL, p_sBidStatus, 0, NULL, NULL, NULL, 0, NULL, NULL, p_sLoggedInGroupId, p_nOfferType,
                           p_nClientSearchFlag, NULL, NULL);
    IF IFNULL(p_sReportType, '') = 'BIDWISE_FUND' THEN
        SELECT sEnteredByClientId AS sAdminUserId, sIPOCode, nApplicationNo, sClientId, sGroupId, sClientName, sBidStatusDesc, nBidAmount, sPGRefNo
        FROM ttReportBid WHERE bAdminUser = 1 AND (IFNULL(p_nAdminCategoryId, 0) = 0 OR nAdminCategoryId = p_nAdminCategoryId)
        ORDER BY sEnteredByClientId, sIPOCode, nApplicationNo;
    ELSE
        SELECT r.sEnteredByClientId AS sAdminUserId, MAX(IFNULL(u.sAdminName, '')) AS sAdminName, MAX(IFNULL(c.sAdminCategoryName, '')) AS sAdminCategoryName,
               COUNT(*) AS nBidCount, SUM(r.nQuantity) AS nQuantity, SUM(r.nBidAmount) AS nBidAmount
        FROM ttReportBid r
        LEFT JOIN tblWAAdminUser u ON u.sAdminUserId = r.sEnteredByClientId
        LEFT JOIN tblWAAdminCategory c ON c.nAdminCategoryId = r.nAdminCategoryId
        WHERE r.bAdminUser = 1 AND (IFNULL(p_nAdminCategoryId, 0) = 0 OR r.nAdminCategoryId = p_nAdminCategoryId)
        GROUP BY r.sEnteredByClientId ORDER BY r.sEnteredByClientId;
    END IF;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- The admin categories of the login's member (its group, and those of the trading member). T0
CREATE OR REPLACE PROCEDURE stp_IPOGetMappedCategory(IN p_sLoggedInUserId VARCHAR(20), IN p_sLoggedInGroupId VARCHAR(20))
BEGIN
    SELECT nAdminCategoryId, sAdminCategoryName FROM tblWAAdminCategory
    WHERE sLoginGroupId IN ('', IFNULL(p_sLoggedInGroupId, '')) ORDER BY nAdminCategoryId;
END //

-- Bid count by sub-broker (the sub-broker code given, else its id, else all; admin category 0 = any entering user;
-- report type BIDWISE_FUND: one row a bid). T0
CREATE OR REPLACE PROCEDURE stp_IPOGetSubBrokerWiseReport(IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(5), IN p_nClientSearchFlag INT,
    IN p_sLoggedInUserId VARCHAR(20), IN p_sLoggedInGroupId VARCHAR(20), IN p_nAdminCategoryId INT, IN p_sSubBrokerId VARCHAR(20),
    IN p_sSubBrokerCode VARCHAR(20), IN p_sReportType VARCHAR(20), IN p_nOfferType INT)
BEGIN
    DECLARE v_sSubBroker VARCHAR(20) DEFAULT IFNULL(NULLIF(p_sSubBrokerCode, ''), NULLIF(p_sSubBrokerId, ''));
    CALL stp_IPOReportBids(p_sIPOCode, NULL, p_sBidStatus, 0, NULL, NULL, NULL, 0, NULL, NULL, p_sLoggedInGroupId, p_nOfferType,
                           p_nClientSearchFlag, NULL, NULL);
    DELETE FROM ttReportBid WHERE (v_sSubBroker IS NOT NULL AND sSubBrokerCode <> v_sSubBroker)
                               OR (IFNULL(p_nAdminCategoryId, 0) <> 0 AND nAdminCategoryId <> p_nAdminCategoryId);
    IF IFNULL(p_sReportType, '') = 'BIDWISE_FUND' THEN
        SELECT sSubBrokerCode, sIPOCode, nApplicationNo, sClientId, sGroupId, sClientName, sBidStatusDesc, nBidAmount, sPGRefNo
        FROM ttReportBid ORDER BY sSubBrokerCode, sIPOCode, nApplicationNo;
    ELSE
        SELECT sSubBrokerCode, COUNT(*) AS nBidCount, SUM(nQuantity) AS nQuantity, SUM(nBidAmount) AS nBidAmount
        FROM ttReportBid GROUP BY sSubBrokerCode ORDER BY sSubBrokerCode;
    END IF;
    DROP TEMPORARY TABLE ttReportBid;
END //

-- The bond bids with the allotment of each series (bond allotment of 10_bondfiles.sql): status A = allotted (some bonds),
-- N = not allotted (none), P = allotment pending, else all; client: the client's own bids; retail client / walk-in client:
-- which clients (neither = both); allocation number: one application number; exchange: the exchange whose response file gave
-- the bid's status (0 = any). Login group as the IPO reports. T0 a row a series of a bid (rupees)
CREATE OR REPLACE PROCEDURE stp_BondGetAllocationReport(IN p_sBondCode VARCHAR(15), IN p_sStatus VARCHAR(5), IN p_bClient TINYINT(1),
    IN p_bRetailClient TINYINT(1), IN p_bWalkinClient TINYINT(1), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sFromDate VARCHAR(20),
    IN p_sToDate VARCHAR(20), IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_sAllocationNo VARCHAR(20), IN p_nExchangeID INT)
BEGIN
    SELECT t.sBondCode, m.sBondName, t.nApplicationNo, t.sClientId, t.sGroupId, TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sClientName, t.sPAN,
           IFNULL(p.sPaymentModeName, '') AS sPaymentMode, IFNULL(st.sBidStatusDesc, '') AS sBidStatusDesc, IFNULL(e.sExchangeName, '') AS sExchangeName,
           s.sSeriesName, ts.nNoOfBonds AS nAppliedQty, CAST(ts.nTotalAmount / 100 AS DECIMAL(20,2)) AS nAppliedAmount,
           IFNULL(ts.nAllotedQty, 0) AS nAllotedQty, IFNULL(ts.nAllotedPrice, 0) AS nAllotedPrice,
           IFNULL(ts.nAllotedQty * ts.nAllotedPrice, 0) AS nAllotedAmount, IFNULL(ts.nRefundAmount, 0) AS nRefundAmount,
           CASE WHEN ts.nAllotedQty IS NULL THEN 'Pending' WHEN ts.nAllotedQty > 0 THEN 'Allotted' ELSE 'Not allotted' END AS sAllotmentStatus,
           ts.dtAllotmentDate
    FROM tblBondTransaction t
    JOIN tblBondMaster m ON m.sBondCode = t.sBondCode
    JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo
    JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    LEFT JOIN tblIPOPaymentModeMaster p ON p.nPaymentMode = t.nPaymentMode
    LEFT JOIN tblIPOOrderStatusMaster st ON st.nBidStatus = t.nBidStatus
    LEFT JOIN tblIPOExchangeMaster e ON e.nExchangeID = t.nExchangeID
    WHERE (IFNULL(p_sBondCode, '') = '' OR t.sBondCode = p_sBondCode)
      AND (IFNULL(p_sLoginGroupId, '') = '' OR t.sGroupId = p_sLoginGroupId)
      AND (IFNULL(p_bRetailClient, 0) = IFNULL(p_bWalkinClient, 0) OR t.bManualClient = p_bWalkinClient)
      AND (IFNULL(p_sFromDate, '') = '' OR DATE(t.dtBidDate) >= fnIPOExportDate(p_sFromDate))
      AND (IFNULL(p_sToDate, '') = '' OR DATE(t.dtBidDate) <= fnIPOExportDate(p_sToDate))
      AND (IFNULL(p_nExchangeID, 0) = 0 OR t.nExchangeID = p_nExchangeID)
      AND (IFNULL(p_bClient, 0) = 0 OR (t.sClientId = p_sClientId AND t.sGroupId = IFNULL(p_sGroupId, '')))
      AND (IFNULL(p_sAllocationNo, '') = '' OR CAST(t.nApplicationNo AS CHAR) = p_sAllocationNo)
      AND CASE IFNULL(p_sStatus, '') WHEN 'A' THEN ts.nAllotedQty > 0 WHEN 'N' THEN ts.nAllotedQty = 0
                                     WHEN 'P' THEN ts.nAllotedQty IS NULL ELSE 1 END
    ORDER BY t.sBondCode, t.nApplicationNo, ts.nSeriesID;
END //

DELIMITER ;
