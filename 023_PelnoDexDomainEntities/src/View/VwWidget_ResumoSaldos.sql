-- The company's balances: each treasury (Tipo 1) and each bank account (Tipo 2) with its credits less its debits, and their total
-- last (Tipo 3).
CREATE OR REPLACE VIEW `VwWidget_ResumoSaldos` AS
SELECT 1 AS `Tipo`, t.`Descricao` AS `Descricao`, COALESCE(SUM(m.`Credito` - m.`Debito`), 0) AS `Saldo`, t.`cEmpresa` AS `cEmpresa`
FROM `TbCad_FinanceiroTesouraria` t
LEFT JOIN `TbOpr_FinanceiroTesourariaMovimentacaoEspecie` m ON m.`cTesouraria` = t.`cTesouraria`
GROUP BY t.`cTesouraria`, t.`Descricao`, t.`cEmpresa`
UNION ALL
SELECT 2, c.`Descricao`, COALESCE(SUM(m.`Credito` - m.`Debito`), 0), c.`cEmpresa`
FROM `TbCad_FinanceiroContaBancaria` c
LEFT JOIN `TbOpr_FinanceiroContaBancariaMovimentacaoEspecie` m ON m.`cContaBancaria` = c.`cContaBancaria`
GROUP BY c.`cContaBancaria`, c.`Descricao`, c.`cEmpresa`
UNION ALL
SELECT 3, 'Total', COALESCE(SUM(s.`Saldo`), 0), s.`cEmpresa`
FROM (SELECT t.`cEmpresa`, m.`Credito` - m.`Debito` AS `Saldo` FROM `TbOpr_FinanceiroTesourariaMovimentacaoEspecie` m
      INNER JOIN `TbCad_FinanceiroTesouraria` t ON t.`cTesouraria` = m.`cTesouraria`
      UNION ALL
      SELECT c.`cEmpresa`, m.`Credito` - m.`Debito` FROM `TbOpr_FinanceiroContaBancariaMovimentacaoEspecie` m
      INNER JOIN `TbCad_FinanceiroContaBancaria` c ON c.`cContaBancaria` = m.`cContaBancaria`) s
GROUP BY s.`cEmpresa`
