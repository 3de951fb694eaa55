-- Today's customers: how many were registered today (Clientes) and how many were changed today (Quantidade).
CREATE OR REPLACE VIEW `VwWidget_ClienteResumoDiario` AS
SELECT CAST(COUNT(CASE WHEN p.`DataInclusao` = CURDATE() THEN 1 END) AS CHAR) AS `Clientes`,
    COUNT(CASE WHEN p.`DataAlteracao` = CURDATE() THEN 1 END) AS `Quantidade`
FROM `TbCad_Cliente` c
INNER JOIN `TbCad_Pessoa` p ON p.`cPessoa` = c.`cPessoa`
