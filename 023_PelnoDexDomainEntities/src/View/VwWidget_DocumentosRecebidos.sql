-- What the company received of its receivables (receipts not cancelled) summed by month.
CREATE OR REPLACE VIEW `VwWidget_DocumentosRecebidos` AS
SELECT MONTH(r.`Data`) AS `Mes`, YEAR(r.`Data`) AS `Ano`, SUM(r.`ValorTotalPago`) AS `Total`, r.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_FinanceiroDocumentoRecebimento` r
WHERE r.`DataCancelamento` IS NULL
GROUP BY r.`cEmpresa`, YEAR(r.`Data`), MONTH(r.`Data`)
