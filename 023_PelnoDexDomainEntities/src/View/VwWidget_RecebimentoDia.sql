-- Today's receipts of the company's receivable installments by document type: how many and how much, with a total row last (the
-- widget bolds the last row).
CREATE OR REPLACE VIEW `VwWidget_RecebimentoDia` AS
SELECT CASE p.`Tipo` WHEN 1 THEN 'Duplicata' WHEN 2 THEN 'Boleto' WHEN 3 THEN 'Cheque' WHEN 4 THEN 'Cartão' ELSE 'Outros' END AS `Tipo`,
    COUNT(*) AS `Quantidade`, SUM(rp.`ValorTotalRecebido`) AS `Valor`, r.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_FinanceiroDocumentoRecebimentoParcela` rp
INNER JOIN `TbOpr_FinanceiroDocumentoRecebimento` r ON r.`cDocumentoRecebimento` = rp.`cDocumentoRecebimento` AND r.`cEmpresa` = rp.`cEmpresa`
INNER JOIN `TbFin_DocumentoParcelaReceber` p ON p.`cDocumentoParcelaReceber` = rp.`cDocumentoParcelaReceber`
WHERE r.`Data` = CURDATE() AND r.`DataCancelamento` IS NULL
GROUP BY r.`cEmpresa`, 1
UNION ALL
SELECT 'Total', COUNT(*), SUM(rp.`ValorTotalRecebido`), r.`cEmpresa`
FROM `TbOpr_FinanceiroDocumentoRecebimentoParcela` rp
INNER JOIN `TbOpr_FinanceiroDocumentoRecebimento` r ON r.`cDocumentoRecebimento` = rp.`cDocumentoRecebimento` AND r.`cEmpresa` = rp.`cEmpresa`
WHERE r.`Data` = CURDATE() AND r.`DataCancelamento` IS NULL
GROUP BY r.`cEmpresa`
