-- The order book, the acknowledgement order book, the bid history, the duplicate-PAN list and the CSV exports of the bids
-- (IPOTransaction, J35, J36); the ASBA bank and location check of the bulk bids (IPOBulkOrderEntry, J33, J34).
-- Reads the bid table of 02_users.sql as 05_bids.sql extends it (amounts and prices in paise); the order books show rupees.

-- The client's mobile number and e-mail address, GZip-compressed as the back office keeps them (the application forms of
-- the print utility, the bond forms and the TRS mail read them through GenericMethods.UnCompress)
ALTER TABLE tblWAClientMaster
    ADD COLUMN IF NOT EXISTS bMobileNo VARBINARY(500) NULL,
    ADD COLUMN IF NOT EXISTS bEmailId  VARBINARY(500) NULL;

-- One row an application: the offer, the bid with its three lines, the client, the payment. Prices and amounts in rupees
-- under the order book's names; the export procedures read the paise columns (nMarginPaise, nBidAmountPaise...)
CREATE OR REPLACE VIEW vwIPOOrderBook AS
SELECT t.nTransactionNo, t.sIPOCode, m.sIPOName, m.nOfferType, ot.sOfferTypeName AS sOfferType, m.sSeries, m.nIPOType, m.nType,
       m.nMarketLotBidQty AS nMarketLotBIDQty, m.sStatus AS sOfferStatus, t.nApplicationNo,
       CAST(t.nCategoryCode AS CHAR) AS sAppCategoryCode, ac.sAppCategoryDesc AS AppCategoryName, t.nCategoryCode,
       t.nBidStatus, IF(t.nBidStatus = 1, IFNULL(NULLIF(t.sBidStatus, ''), 'P'), os.sBidStatus) AS sBidStatus, os.sBidStatusDesc,
       t.nBidType, t.nRevisionNo, t.dtBidDate AS dtBidDateTime,
       DATE_FORMAT(IFNULL(t.dtModifiedDate, t.dtBidDate), '%Y-%m-%d') AS LastModifiedDate,
       DATE_FORMAT(IFNULL(t.dtModifiedDate, t.dtBidDate), '%H:%i:%s') AS LastModifiedTime,
       t.sDPId, t.sBeneficiaryId, t.sDPName, t.sDPType, t.nPaymentMode, pm.sPaymentModeName AS sPaymentMode, t.sUPIId,
       t.sASBALocationCode, t.sASBABankCode, t.sASBABranchName, t.sASBAAccountNumber, t.sReferenceNo, t.nExchange,
       x.sExchangeName AS ExchangeName, t.sClientId AS ClientId, t.sGroupId AS GroupId, t.sReqProduct AS sInitiatedFrom, t.sModifiedFrom,
       CAST(t.nBestBidAmount / 100 AS DECIMAL(20,2)) AS nBestBidAmount, CAST(t.nAmountToPay / 100 AS DECIMAL(20,2)) AS nAmountToPay,
       CAST(t.nMarginAmount / 100 AS DECIMAL(20,2)) AS nMarginAmount, t.nTotalBids, t.nBestBid,
       l1.nQuantity AS nQuantity1, CAST(l1.nPrice / 100 AS DECIMAL(18,2)) AS nPrice1, IF(l1.sBidCutOffFlag = 'Y', 'True', 'False') AS bCutOffIndicator1,
       IFNULL(l1.sBidId, '') AS sBidId1, IFNULL(l1.sErrorText, '') AS sErrorText1,
       l2.nQuantity AS nQuantity2, CAST(l2.nPrice / 100 AS DECIMAL(18,2)) AS nPrice2, IF(l2.sBidCutOffFlag = 'Y', 'True', 'False') AS bCutOffIndicator2,
       IFNULL(l2.sBidId, '') AS sBidId2, IFNULL(l2.sErrorText, '') AS sErrorText2,
       l3.nQuantity AS nQuantity3, CAST(l3.nPrice / 100 AS DECIMAL(18,2)) AS nPrice3, IF(l3.sBidCutOffFlag = 'Y', 'True', 'False') AS bCutOffIndicator3,
       IFNULL(l3.sBidId, '') AS sBidId3, IFNULL(l3.sErrorText, '') AS sErrorText3,
       t.bManualClient, t.nWAUserId, t.sClientTypeCode, IFNULL(ct.sClientTypeName, '') AS sClientTypeName,
       TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sClientName, IF(t.sPAN = '', IFNULL(c.sPAN, ''), t.sPAN) AS sPAN,
       t.sBrokerCode, t.sSubBrokerCode, t.sBranchCode, IF(t.sAddress1 = '', IFNULL(c.sAddress1, ''), t.sAddress1) AS sAddress1,
       IFNULL(c.sAddress2, '') AS sAddress2, IFNULL(c.sAddress3, '') AS sAddress3,
       NULLIF(c.bMobileNo, '') AS bMobileNo, NULLIF(c.bEmailId, '') AS bEmailId,
       t.sEnteredByClientId, t.sEnteredByGroupId, t.sExportStatus, t.sPGRefNo, t.nMarginAmount AS nMarginPaise, t.nBidAmount AS nBidAmountPaise,
       t.nAmountToPay AS nAmountToPayPaise, IFNULL(t.sChequeNo, '') AS sChequeNo, IFNULL(t.sChequeBankId, '') AS sChequeBankId,
       IFNULL(t.sChequeBankBranch, '') AS sChequeBankBranch, IFNULL(t.sChequeBankBranch1, '') AS sChequeBankBranch1, t.dtChequeDate,
       IFNULL(t.sChequeMICRNo, '') AS sChequeMICRNo, IFNULL(t.sChequeAccountNo, '') AS sChequeAccountNo
FROM tblIPOTransaction t
JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
LEFT JOIN tblIPOOfferTypeMaster ot ON ot.nOfferType = m.nOfferType
LEFT JOIN tblIPOAppCategoryMaster ac ON ac.nAppCategoryCode = t.nCategoryCode
LEFT JOIN tblIPOOrderStatusMaster os ON os.nBidStatus = t.nBidStatus
LEFT JOIN tblIPOPaymentModeMaster pm ON pm.nPaymentMode = t.nPaymentMode
LEFT JOIN tblIPOExchangeMaster x ON x.nExchangeID = t.nExchange
LEFT JOIN tblIPOClientTypeMaster ct ON ct.sClientTypeCode = t.sClientTypeCode
LEFT JOIN tblWAClientMaster c ON c.nWAUserId = t.nWAUserId
LEFT JOIN tblIPOBidDetails l1 ON l1.nTransactionNo = t.nTransactionNo AND l1.nBidLineNo = 1
LEFT JOIN tblIPOBidDetails l2 ON l2.nTransactionNo = t.nTransactionNo AND l2.nBidLineNo = 2
LEFT JOIN tblIPOBidDetails l3 ON l3.nTransactionNo = t.nTransactionNo AND l3.nBidLineNo = 3;

DELIMITER //

-- ---------------------------------------------------------------- helpers

-- A number below a thousand in words ('' for 0)
CREATE OR REPLACE FUNCTION fnIPOWordsBelowThousand(p_n INT) RETURNS VARCHAR(200) DETERMINISTIC
BEGIN
    DECLARE v_sOnes VARCHAR(500) DEFAULT ',One,Two,Three,Four,Five,Six,Seven,Eight,Nine,Ten,Eleven,Twelve,Thirteen,Fourteen,Fifteen,Sixteen,Seventeen,Eighteen,Nineteen';
    DECLARE v_sTens VARCHAR(200) DEFAULT ',,Twenty,Thirty,Forty,Fifty,Sixty,Seventy,Eighty,Ninety';
    DECLARE v_sWords VARCHAR(200) DEFAULT '';
    DECLARE v_nRest INT DEFAULT p_n MOD 100;
    IF p_n DIV 100 > 0 THEN
        SET v_sWords = CONCAT(fnIPOField(v_sOnes, ',', p_n DIV 100 + 1), ' Hundred');
    END IF;
    IF v_nRest >= 20 THEN
        SET v_sWords = TRIM(CONCAT(v_sWords, ' ', fnIPOField(v_sTens, ',', v_nRest DIV 10 + 1), ' ', fnIPOField(v_sOnes, ',', v_nRest MOD 10 + 1)));
    ELSEIF v_nRest > 0 THEN
        SET v_sWords = TRIM(CONCAT(v_sWords, ' ', fnIPOField(v_sOnes, ',', v_nRest + 1)));
    END IF;
    RETURN v_sWords;
END //

-- A whole number in words, counted the Indian way (crore, lakh, thousand); 'Zero' for 0
CREATE OR REPLACE FUNCTION fnIPONumberInWords(p_n BIGINT) RETURNS VARCHAR(500) DETERMINISTIC
BEGIN
    DECLARE v_sWords VARCHAR(500) DEFAULT '';
    DECLARE v_nCrore BIGINT DEFAULT IFNULL(p_n, 0) DIV 10000000;
    DECLARE v_nRest BIGINT DEFAULT IFNULL(p_n, 0) MOD 10000000;
    IF IFNULL(p_n, 0) = 0 THEN
        RETURN 'Zero';
    END IF;
    IF v_nCrore > 0 THEN
        SET v_sWords = CONCAT(IF(v_nCrore >= 1000, CONCAT(fnIPOWordsBelowThousand(v_nCrore DIV 1000), ' Thousand ', fnIPOWordsBelowThousand(v_nCrore MOD 1000)),
                                 fnIPOWordsBelowThousand(v_nCrore)), ' Crore');
    END IF;
    IF v_nRest DIV 100000 > 0 THEN
        SET v_sWords = CONCAT(v_sWords, ' ', fnIPOWordsBelowThousand(v_nRest DIV 100000), ' Lakh');
    END IF;
    IF v_nRest MOD 100000 DIV 1000 > 0 THEN
        SET v_sWords = CONCAT(v_sWords, ' ', fnIPOWordsBelowThousand(v_nRest MOD 100000 DIV 1000), ' Thousand');
    END IF;
    RETURN TRIM(REPLACE(CONCAT(v_sWords, ' ', fnIPOWordsBelowThousand(v_nRest MOD 1000)), '  ', ' '));
END //

-- An amount given in paise, in words: rupees, and the paise when there are any
CREATE OR REPLACE FUNCTION fnIPOAmountInWords(p_nPaise BIGINT) RETURNS VARCHAR(600) DETERMINISTIC
    RETURN IF(IFNULL(p_nPaise, 0) MOD 100 = 0, fnIPONumberInWords(IFNULL(p_nPaise, 0) DIV 100),
              CONCAT(fnIPONumberInWords(p_nPaise DIV 100), ' and ', fnIPONumberInWords(p_nPaise MOD 100), ' Paise')) //

-- Picks the applications of the order-book filters into tmpIPOOrderBookFilter (nTransactionNo). Each NULL or '' = not given:
-- offer; exchange (id or name; '-1', '0' = all); status (number or code of the order status, 'ALL'); bid dates from/to; with
-- bClientCategory the category nCategory; the login (user, group); with nSubBrokFlag 1 the bids of the sub-broker (code, or
-- entered by its login id); application number; client id and group; with bClient only the login's own bids; offer type
-- (0 = all); export status
CREATE OR REPLACE PROCEDURE stp_IPOOrderBookFilter(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(10), IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_bClientCategory TINYINT(1), IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nCategory INT, IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1), IN p_nOfferType INT, IN p_sExportStatus VARCHAR(5))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmpIPOOrderBookFilter (nTransactionNo INT PRIMARY KEY);
    INSERT INTO tmpIPOOrderBookFilter
    SELECT v.nTransactionNo FROM vwIPOOrderBook v
    WHERE (IFNULL(p_sIPOCode, '') = '' OR v.sIPOCode = p_sIPOCode)
      AND (IFNULL(p_sExchange, '') IN ('', '-1', '0') OR CAST(v.nExchange AS CHAR) = p_sExchange OR v.ExchangeName = p_sExchange)
      AND (IFNULL(p_sStatus, '') IN ('', 'ALL', '-1', '0') OR CAST(v.nBidStatus AS CHAR) = p_sStatus OR v.sBidStatus = p_sStatus)
      AND (IFNULL(p_sFromDate, '') = '' OR DATE(v.dtBidDateTime) >= DATE(fnIPOToDateTime(p_sFromDate)))
      AND (IFNULL(p_sToDate, '') = '' OR DATE(v.dtBidDateTime) <= DATE(fnIPOToDateTime(p_sToDate)))
      AND (IFNULL(p_bClientCategory, 0) = 0 OR v.nCategoryCode = p_nCategory)
      AND (IFNULL(p_nSubBrokFlag, 0) <> 1 OR v.sSubBrokerCode = p_sSubBrokerCode OR v.sEnteredByClientId = p_sSubBrokerId)
      AND (IFNULL(p_sApplnNo, '') = '' OR CAST(v.nApplicationNo AS CHAR) = p_sApplnNo)
      AND (IFNULL(p_sClientId, '') = '' OR v.ClientId = p_sClientId)
      AND (IFNULL(p_sClientGroupId, '') = '' OR v.GroupId = p_sClientGroupId)
      AND (IFNULL(p_bClient, 0) = 0 OR (v.ClientId = p_sUserId AND v.GroupId = p_sGroupId))
      AND (IFNULL(p_nOfferType, 0) = 0 OR v.nOfferType = p_nOfferType)
      AND (IFNULL(p_sExportStatus, '') IN ('', 'ALL') OR v.sExportStatus = p_sExportStatus);
END //

-- ---------------------------------------------------------------- order books and bid history (J35)

-- The order book: the bids of an offer ('' = all offers), exchange (-1 = all), status, bid dates, application number, client
-- and group, offer type (0 = all), offer status ('0' = all, else the offer's sStatus) and part of the offer name; newest first.
-- nRefundAmount: rupees refunded on allotment (NULL before it)
CREATE OR REPLACE PROCEDURE stp_IPOGetTransactionBook(IN p_sIPOCode VARCHAR(15), IN p_nExchange INT, IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_sApplnNo VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nOfferType INT, IN p_sOfferStatus VARCHAR(5), IN p_sIPOName VARCHAR(100))
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, CAST(p_nExchange AS CHAR), p_sStatus, p_sFromDate, p_sToDate, 0, NULL, NULL, NULL, 0, NULL, NULL,
                                p_sApplnNo, p_sClientId, p_sGroupId, 0, p_nOfferType, NULL);
    SELECT v.*, CAST(t.nRefundAmount / 100 AS DECIMAL(20,2)) AS nRefundAmount
    FROM vwIPOOrderBook v JOIN tmpIPOOrderBookFilter f ON f.nTransactionNo = v.nTransactionNo
    JOIN tblIPOTransaction t ON t.nTransactionNo = v.nTransactionNo
    WHERE (IFNULL(p_sOfferStatus, '') IN ('', '0') OR v.sOfferStatus = p_sOfferStatus)
      AND (IFNULL(p_sIPOName, '') = '' OR v.sIPOName LIKE CONCAT('%', p_sIPOName, '%'))
    ORDER BY v.dtBidDateTime DESC, v.nTransactionNo DESC;
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- The acknowledgement order book: the order book's rows under the 18 filters of stp_IPOOrderBookFilter, by offer and
-- application number. p_nAckReport: 1 from the acknowledgement report, its only caller
CREATE OR REPLACE PROCEDURE stp_IPOGetTransactionBookACKR(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(10), IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_bClientCategory TINYINT(1), IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nCategory INT, IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1), IN p_nOfferType INT, IN p_sExportStatus VARCHAR(5),
    IN p_nAckReport INT)
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, p_sExchange, p_sStatus, p_sFromDate, p_sToDate, p_bClientCategory, p_sUserId, p_sGroupId,
        p_nCategory, p_nSubBrokFlag, p_sSubBrokerId, p_sSubBrokerCode, p_sApplnNo, p_sClientId, p_sClientGroupId, p_bClient, p_nOfferType, p_sExportStatus);
    SELECT v.* FROM vwIPOOrderBook v JOIN tmpIPOOrderBookFilter f ON f.nTransactionNo = v.nTransactionNo
    ORDER BY v.sIPOCode, v.nApplicationNo;
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- The history of one application of an offer from the bid log, oldest first: what was done (A added, M modified,
-- P re-priced, D delete requested, C cancelled, DP DP modified), the revision, status, amount (rupees) and funds reference,
-- by whom and when. With nRetailClient 1 only an application of the client and group given
CREATE OR REPLACE PROCEDURE stp_IPOGetBidHistory(IN p_sIPOCode VARCHAR(15), IN p_sApplnNo VARCHAR(20), IN p_sClientId VARCHAR(20),
    IN p_sGroupId VARCHAR(20), IN p_nRetailClient INT)
BEGIN
    SELECT t.sIPOCode, t.nApplicationNo, t.nTransactionNo, g.nRevisionNo, g.sAction,
           CASE g.sAction WHEN 'A' THEN 'Added' WHEN 'M' THEN 'Modified' WHEN 'P' THEN 'Re-priced' WHEN 'D' THEN 'Delete requested'
                          WHEN 'C' THEN 'Cancelled' WHEN 'DP' THEN 'DP modified' ELSE g.sAction END AS sActionDesc,
           g.nBidStatus, os.sBidStatus, os.sBidStatusDesc, CAST(g.nAmountToPay / 100 AS DECIMAL(20,2)) AS nAmountToPay, g.sPGRefNo,
           g.sLoginUserId, g.sLoginGroupId, g.dtLogDate
    FROM tblIPOTransaction t
    JOIN tblIPOTransactionLog g ON g.nTransactionNo = t.nTransactionNo
    LEFT JOIN tblIPOOrderStatusMaster os ON os.nBidStatus = g.nBidStatus
    WHERE t.sIPOCode = p_sIPOCode AND CAST(t.nApplicationNo AS CHAR) = p_sApplnNo
      AND (IFNULL(p_nRetailClient, 0) <> 1 OR (t.sClientId = p_sClientId AND t.sGroupId = p_sGroupId))
    ORDER BY g.nLogId;
END //

-- The applications of an offer whose PAN stands on more than one application (of the PAN given, or of the PAN of the
-- application given, when given), by PAN and application number. nManualUserId is set for walk-in clients
CREATE OR REPLACE PROCEDURE stp_IPOGetDuplicatePANDetails(IN p_sIPOCode VARCHAR(15), IN p_sPANNo VARCHAR(10), IN p_sApplnNo VARCHAR(20))
BEGIN
    SELECT v.sPAN, IF(v.bManualClient = 1, IFNULL(v.nWAUserId, 0), NULL) AS nManualUserId, v.ClientId AS sLoginUserId,
           v.GroupId AS sLoginGroupId, v.nApplicationNo, v.sClientName, v.sBidStatus, v.sBidStatusDesc
    FROM vwIPOOrderBook v
    WHERE v.sIPOCode = p_sIPOCode AND v.sPAN <> ''
      AND (IFNULL(p_sPANNo, '') = '' OR v.sPAN = p_sPANNo)
      AND (IFNULL(p_sApplnNo, '') = '' OR v.sPAN IN (SELECT a.sPAN FROM vwIPOOrderBook a
                                                     WHERE a.sIPOCode = p_sIPOCode AND CAST(a.nApplicationNo AS CHAR) = p_sApplnNo))
      AND v.sPAN IN (SELECT d.sPAN FROM vwIPOOrderBook d WHERE d.sIPOCode = p_sIPOCode GROUP BY d.sPAN HAVING COUNT(*) > 1)
    ORDER BY v.sPAN, v.nApplicationNo;
END //

-- ---------------------------------------------------------------- CSV exports (J36)

-- The application-form rows of the print utility, one an application under the 18 filters of stp_IPOOrderBookFilter.
-- Quantities in shares, prices and amounts in rupees (in figures and in words); mobile and e-mail as kept (compressed)
CREATE OR REPLACE PROCEDURE stp_OrderBookPrintUtilityExport(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(10), IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_bClientCategory TINYINT(1), IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nCategory INT, IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1), IN p_nOfferType INT, IN p_sExportStatus VARCHAR(5))
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, p_sExchange, p_sStatus, p_sFromDate, p_sToDate, p_bClientCategory, p_sUserId, p_sGroupId,
        p_nCategory, p_nSubBrokFlag, p_sSubBrokerId, p_sSubBrokerCode, p_sApplnNo, p_sClientId, p_sClientGroupId, p_bClient, p_nOfferType, p_sExportStatus);
    SELECT v.nApplicationNo AS ApplicationNo, v.sClientTypeCode AS ClientTypeCode, DATE_FORMAT(v.dtBidDateTime, '%d/%m/%Y') AS `Date`,
           v.sClientName AS FirstName, '' AS SecondName, '' AS ThirdName, v.sPAN AS PanNo1, '' AS PanNo2, '' AS PanNo3,
           '' AS FirstAppAge, '' AS SecondAppAge, '' AS ThirdAppAge, v.sDPType AS DPType, v.sDPId AS DPCode, v.sDPName AS DPName,
           v.sBeneficiaryId AS BeneficiaryAccNo, v.sIPOCode AS IPOCode, v.sIPOName AS IPOName,
           IFNULL(v.nQuantity1, '') AS QuantityOpp1, IFNULL(v.nQuantity2, '') AS QuantityOpp2, IFNULL(v.nQuantity3, '') AS QuantityOpp3,
           IF(v.nQuantity1 IS NULL, '', fnIPONumberInWords(v.nQuantity1)) AS QuantityInWord1,
           IF(v.nQuantity2 IS NULL, '', fnIPONumberInWords(v.nQuantity2)) AS QuantityInWord2,
           IF(v.nQuantity3 IS NULL, '', fnIPONumberInWords(v.nQuantity3)) AS QuantityInWord3,
           IFNULL(v.nPrice1, '') AS PriceOpp1, IFNULL(v.nPrice2, '') AS PriceOpp2, IFNULL(v.nPrice3, '') AS PriceOpp3,
           IF(v.nPrice1 IS NULL, '', fnIPOAmountInWords(ROUND(v.nPrice1 * 100))) AS PriceInWord1,
           IF(v.nPrice2 IS NULL, '', fnIPOAmountInWords(ROUND(v.nPrice2 * 100))) AS PriceInWord2,
           IF(v.nPrice3 IS NULL, '', fnIPOAmountInWords(ROUND(v.nPrice3 * 100))) AS PriceInWord3,
           fnIPOAmountInWords(v.nAmountToPayPaise) AS TotalAmount, v.nAmountToPay AS TotalAmountInFigure,
           IF(v.nPaymentMode = 2, 'Y', 'N') AS IsPaidByCheque, 'N' AS IsPaidByDD,
           TRIM(BOTH ' ' FROM CONCAT(v.sChequeBankBranch, ' ', v.sChequeBankBranch1)) AS BankAndBranch, '' AS NameOfFatherOrHusband,
           v.sAddress1 AS Address1, v.sAddress2 AS Address2, v.sAddress3 AS Address3, '' AS Address4,
           v.bMobileNo AS ContactNo, '' AS City, '' AS PinCode, v.bEmailId AS EMailAddress,
           v.nTransactionNo AS TransactionNo, CASE v.nBidType WHEN 2 THEN 'C' WHEN 3 THEN 'P' ELSE 'M' END AS BidType,
           v.sBrokerCode AS BrokerCode, v.sSubBrokerCode AS SubBrokerCode, '' AS SubBrokerName, v.sBranchCode AS BranchCode, '' AS BranchName,
           v.sChequeNo AS ChequeNo, IFNULL(DATE_FORMAT(v.dtChequeDate, '%d/%m/%Y'), '') AS ChequeDate, v.ClientId AS ClientCode,
           v.bMobileNo AS MobileNo, v.sClientTypeCode AS OtherClientTypeCode, v.sClientTypeName AS OtherClientType,
           IFNULL(v.AppCategoryName, '') AS ClientIPOCategory, NULL AS TelNo, '' AS FaxNo,
           v.sBidId1 AS Bid1ConfirmationNumber, v.sBidId2 AS Bid2ConfirmationNumber, v.sBidId3 AS Bid3ConfirmationNumber,
           v.sExportStatus AS ExportStatus, IFNULL(v.sBidStatusDesc, '') AS OrderStatus,
           IF(v.nPaymentMode = 3, v.sASBABankCode, '') AS ASBA, IF(v.nPaymentMode = 3, v.sASBAAccountNumber, '') AS `ASBA Bank Acc`
    FROM vwIPOOrderBook v JOIN tmpIPOOrderBookFilter f ON f.nTransactionNo = v.nTransactionNo
    ORDER BY v.sIPOCode, v.nApplicationNo;
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- The bank's cheque-printing instructions: one cheque an online (PowerGate) bid that has its cheque details (PG cheque
-- updation), in favour of the offer's escrow of the bid date, under the 18 filters of stp_IPOOrderBookFilter; commas in
-- the texts become spaces, as the file is comma-separated
CREATE OR REPLACE PROCEDURE stp_OrderBookChequeExport(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(10), IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_bClientCategory TINYINT(1), IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nCategory INT, IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1), IN p_nOfferType INT, IN p_sExportStatus VARCHAR(5))
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, p_sExchange, p_sStatus, p_sFromDate, p_sToDate, p_bClientCategory, p_sUserId, p_sGroupId,
        p_nCategory, p_nSubBrokFlag, p_sSubBrokerId, p_sSubBrokerCode, p_sApplnNo, p_sClientId, p_sClientGroupId, p_bClient, p_nOfferType, p_sExportStatus);
    SELECT 'Y' AS ChequePrint, '' AS Blank1, v.sChequeAccountNo AS BeneficiaryAccountNumber,
           CAST(v.nBidAmountPaise / 100 AS DECIMAL(20,2)) AS InstrumentAmount,
           REPLACE(IFNULL((SELECT cf.sFavouring FROM tblIPOChequeInFavour cf WHERE cf.sIPOCode = v.sIPOCode
                   AND v.dtBidDateTime BETWEEN cf.dtStartDate AND cf.dtEndDate ORDER BY cf.dtStartDate DESC LIMIT 1), ''), ',', ' ') AS BeneficiaryName,
           REPLACE(v.sChequeBankBranch1, ',', ' ') AS DraweeLocation, REPLACE(v.sChequeBankBranch1, ',', ' ') AS PrintLocation,
           REPLACE(v.sClientName, ',', ' ') AS BeneAddress1, REPLACE(v.sAddress1, ',', ' ') AS BeneAddress2,
           REPLACE(v.sAddress2, ',', ' ') AS BeneAddress3, REPLACE(v.sAddress3, ',', ' ') AS BeneAddress4, '' AS BeneAddress5,
           v.nTransactionNo AS InstructionReferenceNumber, v.nApplicationNo AS CustomerRefrenceNumer,
           v.sIPOCode AS PaymentDetails1, REPLACE(v.sIPOName, ',', ' ') AS PaymentDetails2, v.nApplicationNo AS PaymentDetails3, v.ClientId AS PaymentDetails4,
           v.GroupId AS PaymentDetails5, v.sPAN AS PaymentDetails6, v.sPGRefNo AS PaymentDetails7,
           v.sChequeNo AS ChequeNumber, DATE_FORMAT(v.dtChequeDate, '%d-%m-%Y') AS ChequeDate, '' AS Blank2, '' AS Blank3,
           REPLACE(v.sChequeBankBranch, ',', ' ') AS BeneBankName, REPLACE(v.sChequeBankBranch1, ',', ' ') AS BeneBankBranchName,
           '' AS BeneficiaryMailId,
           v.sExportStatus AS ExportStatus
    FROM vwIPOOrderBook v JOIN tmpIPOOrderBookFilter f ON f.nTransactionNo = v.nTransactionNo
    WHERE v.nPaymentMode = 1 AND v.sChequeNo <> ''
    ORDER BY v.sIPOCode, v.nApplicationNo;
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- The accounting vouchers of the bids, one a bid with a margin, under the 18 filters of stp_IPOOrderBookFilter: the bank
-- (cheque bank id, else its name, else the ASBA bank), bid date, client, margin (paise), cheque number and the narration "offer|application|paise"
CREATE OR REPLACE PROCEDURE stp_OrderBookBidDetailsExport(IN p_sIPOCode VARCHAR(15), IN p_sExchange VARCHAR(10), IN p_sStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_bClientCategory TINYINT(1), IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nCategory INT, IN p_nSubBrokFlag INT, IN p_sSubBrokerId VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sApplnNo VARCHAR(20),
    IN p_sClientId VARCHAR(20), IN p_sClientGroupId VARCHAR(20), IN p_bClient TINYINT(1), IN p_nOfferType INT, IN p_sExportStatus VARCHAR(5))
BEGIN
    CALL stp_IPOOrderBookFilter(p_sIPOCode, p_sExchange, p_sStatus, p_sFromDate, p_sToDate, p_bClientCategory, p_sUserId, p_sGroupId,
        p_nCategory, p_nSubBrokFlag, p_sSubBrokerId, p_sSubBrokerCode, p_sApplnNo, p_sClientId, p_sClientGroupId, p_bClient, p_nOfferType, p_sExportStatus);
    SELECT COALESCE(NULLIF(v.sChequeBankId, ''), NULLIF(v.sChequeBankBranch, ''), v.sASBABankCode) AS sBankCode, DATE_FORMAT(v.dtBidDateTime, '%Y-%m-%d') AS sApplicationDate,
           v.ClientId AS sClientId, v.nMarginPaise AS nMarginAmount, v.sChequeNo AS sChequeNumber,
           CONCAT(v.sIPOCode, '|', v.nApplicationNo, '|', v.nMarginPaise) AS sNarration, v.sExportStatus AS cBidDetailsExportStatus
    FROM vwIPOOrderBook v JOIN tmpIPOOrderBookFilter f ON f.nTransactionNo = v.nTransactionNo
    WHERE v.nMarginPaise > 0
    ORDER BY v.sIPOCode, v.nApplicationNo;
    DROP TEMPORARY TABLE tmpIPOOrderBookFilter;
END //

-- ---------------------------------------------------------------- bulk bids (J33, J34)

-- Checks an ASBA bank and location (city) for a mapping type: RetVal 1 with the mapping's city and bank codes when an active
-- mapping of that type joins them (codes or the city's name, any case), else RetVal 0
CREATE OR REPLACE PROCEDURE stp_IPOASBADetailsCheck(IN p_sMappingType VARCHAR(5), IN p_sLocationCode VARCHAR(20), IN p_sBankCode VARCHAR(20))
BEGIN
    DECLARE v_sCityCode VARCHAR(10) DEFAULT NULL;
    DECLARE v_sBankId VARCHAR(20) DEFAULT NULL;
    SELECT m.sCityCode, m.sBankId INTO v_sCityCode, v_sBankId FROM tblWALocationBankMapping m
    LEFT JOIN tblWACityMaster c ON c.sCityCode = m.sCityCode
    WHERE CAST(m.nMappingType AS CHAR) = TRIM(p_sMappingType) AND m.nStatus = 1 AND m.sBankId = p_sBankCode
      AND (m.sCityCode = p_sLocationCode OR c.sCityDesc = p_sLocationCode)
    LIMIT 1;
    SELECT IF(v_sCityCode IS NULL, 0, 1) AS RetVal, IFNULL(v_sCityCode, '') AS sCityCode, IFNULL(v_sBankId, '') AS sBankId;
END //

DELIMITER ;
