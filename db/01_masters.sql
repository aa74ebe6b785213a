-- Masters of the IPO back office: non-business days, custodians, registrars (J1-J3).

CREATE TABLE tblNonBusinessDays (
    dtNonBusinessDate DATE NOT NULL PRIMARY KEY,
    sDateDescription  VARCHAR(200) NOT NULL DEFAULT ''
);

CREATE TABLE tblIPOCustodianMaster (
    sCustodianCode VARCHAR(20)  NOT NULL PRIMARY KEY,
    sCustodianName VARCHAR(200) NOT NULL,
    sAddress1      VARCHAR(200) NOT NULL DEFAULT '',
    sAddress2      VARCHAR(200) NOT NULL DEFAULT ''
);

CREATE TABLE tblIPORegistrarMaster (
    nRegistrarID   INT AUTO_INCREMENT PRIMARY KEY,
    sRegistrarName VARCHAR(200) NOT NULL UNIQUE,
    sRegistrarURL  VARCHAR(500) NOT NULL DEFAULT ''
);

DELIMITER //

-- The non-business days from today on, the next one first
CREATE PROCEDURE stp_IPOGetNonBusinessDays()
BEGIN
    SELECT dtNonBusinessDate, sDateDescription FROM tblNonBusinessDays
    WHERE dtNonBusinessDate >= CURDATE() ORDER BY dtNonBusinessDate;
END //

-- Every holiday in the calendar
CREATE PROCEDURE stp_WAEQSIPGetNonBusinessDays()
BEGIN
    SELECT dtNonBusinessDate, sDateDescription FROM tblNonBusinessDays ORDER BY dtNonBusinessDate;
END //

-- Mode E: the custodian whose code is the key; else the custodians whose code or name holds the key (all when none)
CREATE PROCEDURE stp_IPOGetCustodianMaster(IN p_sKey VARCHAR(200), IN p_sMode VARCHAR(5))
BEGIN
    IF p_sMode = 'E' THEN
        SELECT sCustodianCode, sCustodianName, sAddress1, sAddress2 FROM tblIPOCustodianMaster WHERE sCustodianCode = p_sKey;
    ELSE
        SELECT sCustodianCode, sCustodianName, sAddress1, sAddress2 FROM tblIPOCustodianMaster
        WHERE IFNULL(p_sKey, '') = '' OR sCustodianCode LIKE CONCAT('%', p_sKey, '%') OR sCustodianName LIKE CONCAT('%', p_sKey, '%')
        ORDER BY sCustodianName;
    END IF;
END //

-- Mode A (or empty): add, -1 when the code exists; mode E: edit, -2 when there is no such custodian
CREATE PROCEDURE stp_IPOInsertUpdateCustodianDetails(IN p_sCode VARCHAR(20), IN p_sName VARCHAR(200),
    IN p_sAddress1 VARCHAR(200), IN p_sAddress2 VARCHAR(200), IN p_sMode VARCHAR(5))
BEGIN
    IF IFNULL(p_sMode, '') IN ('A', '') THEN
        IF EXISTS (SELECT 1 FROM tblIPOCustodianMaster WHERE sCustodianCode = p_sCode) THEN
            SELECT -1;
        ELSE
            INSERT INTO tblIPOCustodianMaster VALUES (p_sCode, p_sName, IFNULL(p_sAddress1, ''), IFNULL(p_sAddress2, ''));
            SELECT 0;
        END IF;
    ELSEIF NOT EXISTS (SELECT 1 FROM tblIPOCustodianMaster WHERE sCustodianCode = p_sCode) THEN
        SELECT -2;
    ELSE
        UPDATE tblIPOCustodianMaster SET sCustodianName = p_sName, sAddress1 = IFNULL(p_sAddress1, ''), sAddress2 = IFNULL(p_sAddress2, '')
        WHERE sCustodianCode = p_sCode;
        SELECT 0;
    END IF;
END //

-- Mode E: the registrar whose id is the key; else the registrars whose name holds the key (all when none)
CREATE PROCEDURE stp_IPOGetRegistrarMaster(IN p_sKey VARCHAR(200), IN p_sMode VARCHAR(5))
BEGIN
    IF p_sMode = 'E' THEN
        SELECT nRegistrarID, sRegistrarName, sRegistrarURL FROM tblIPORegistrarMaster WHERE CAST(nRegistrarID AS CHAR) = p_sKey;
    ELSE
        SELECT nRegistrarID, sRegistrarName, sRegistrarURL FROM tblIPORegistrarMaster
        WHERE IFNULL(p_sKey, '') = '' OR sRegistrarName LIKE CONCAT('%', p_sKey, '%') ORDER BY sRegistrarName;
    END IF;
END //

-- Mode A (or empty): add; mode E: edit the registrar of that id. -1 when another registrar has the name, -2 when there is no such registrar
CREATE PROCEDURE stp_IPOInsertUpdateRegistrarDetails(IN p_sName VARCHAR(200), IN p_sURL VARCHAR(500),
    IN p_sID VARCHAR(20), IN p_sMode VARCHAR(5))
BEGIN
    IF EXISTS (SELECT 1 FROM tblIPORegistrarMaster WHERE sRegistrarName = p_sName
               AND (IFNULL(p_sMode, '') IN ('A', '') OR CAST(nRegistrarID AS CHAR) <> p_sID)) THEN
        SELECT -1;
    ELSEIF IFNULL(p_sMode, '') IN ('A', '') THEN
        INSERT INTO tblIPORegistrarMaster (sRegistrarName, sRegistrarURL) VALUES (p_sName, IFNULL(p_sURL, ''));
        SELECT 0;
    ELSEIF NOT EXISTS (SELECT 1 FROM tblIPORegistrarMaster WHERE CAST(nRegistrarID AS CHAR) = p_sID) THEN
        SELECT -2;
    ELSE
        UPDATE tblIPORegistrarMaster SET sRegistrarName = p_sName, sRegistrarURL = IFNULL(p_sURL, '') WHERE CAST(nRegistrarID AS CHAR) = p_sID;
        SELECT 0;
    END IF;
END //

DELIMITER ;
