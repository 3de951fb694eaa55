-- The company's open payable installments (open or partly paid) by document type: what is left of them overdue, due today and
-- due later, with a total row last (the widget bolds the last row).
CREATE OR REPLACE VIEW `VwWidget_ContasPagarResumo` AS
SELECT p.`cEmpresa` AS `cEmpresa`,
    CASE p.`Tipo` WHEN 1 THEN 'Duplicata' WHEN 2 THEN 'Boleto' WHEN 3 THEN 'Cheque' WHEN 4 THEN 'Cartão' ELSE 'Outros' END AS `Tipo`,
    SUM(CASE WHEN p.`DataVencimento` < CURDATE() THEN p.`ValorRestante` ELSE 0 END) AS `Vencidas`,
    SUM(CASE WHEN p.`DataVencimento` = CURDATE() THEN p.`ValorRestante` ELSE 0 END) AS `VenceHoje`,
    SUM(CASE WHEN p.`DataVencimento` > CURDATE() THEN p.`ValorRestante` ELSE 0 END) AS `Avencer`,
    SUM(p.`ValorRestante`) AS `Total`
FROM `TbFin_DocumentoParcelaPagar` p
WHERE p.`cDocumentoSituacao` IN (1, 6)
GROUP BY p.`cEmpresa`, 2
UNION ALL
SELECT p.`cEmpresa`, 'Total',
    SUM(CASE WHEN p.`DataVencimento` < CURDATE() THEN p.`ValorRestante` ELSE 0 END),
    SUM(CASE WHEN p.`DataVencimento` = CURDATE() THEN p.`ValorRestante` ELSE 0 END),
    SUM(CASE WHEN p.`DataVencimento` > CURDATE() THEN p.`ValorRestante` ELSE 0 END),
    SUM(p.`ValorRestante`)
FROM `TbFin_DocumentoParcelaPagar` p
WHERE p.`cDocumentoSituacao` IN (1, 6)
GROUP BY p.`cEmpresa`
