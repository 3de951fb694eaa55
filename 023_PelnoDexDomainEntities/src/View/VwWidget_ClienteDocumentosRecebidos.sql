-- What the company received of each customer's receivables (receipts not cancelled) summed by month.
CREATE OR REPLACE VIEW `VwWidget_ClienteDocumentosRecebidos` AS
SELECT MONTH(r.`Data`) AS `Mes`, YEAR(r.`Data`) AS `Ano`, SUM(r.`ValorTotalPago`) AS `Total`, r.`cEmpresa` AS `cEmpresa`, r.`cCliente` AS `cCliente`
FROM `TbOpr_FinanceiroDocumentoRecebimento` r
WHERE r.`DataCancelamento` IS NULL
GROUP BY r.`cEmpresa`, r.`cCliente`, YEAR(r.`Data`), MONTH(r.`Data`)
