-- The payment means (PdvFinanceiroMeioPagamentoVW, the PDV server's MeioPagamento): the Safe keeps no register of
-- them; these are the kinds its mapping names, numbered in that order (a plan's PlanoECF names one).
CREATE OR REPLACE VIEW `VwMeiosPagamentoPDV` AS
SELECT m.`Codigo` AS `Codigo`, m.`Codigo` AS `cMeioPagamento`, m.`Descricao` AS `Descricao`, m.`Codigo` = 1 AS `Dinheiro`,
  m.`Codigo` = 2 AS `Prazo`, m.`Codigo` = 3 AS `Cartao`, 0 AS `TEF`, m.`Codigo` = 4 AS `Cheque`, m.`Codigo` = 5 AS `Vale`,
  m.`Codigo` = 6 AS `Credito`, 0 AS `Boleto`, m.`Codigo` = 7 AS `Pix`, 0 AS `Deposito`, m.`Codigo` = 8 AS `Troca`
FROM (SELECT 1 AS `Codigo`, 'DINHEIRO' AS `Descricao` UNION ALL SELECT 2, 'PRAZO' UNION ALL SELECT 3, 'CARTAO'
  UNION ALL SELECT 4, 'CHEQUE' UNION ALL SELECT 5, 'VALE' UNION ALL SELECT 6, 'CREDITO' UNION ALL SELECT 7, 'PIX'
  UNION ALL SELECT 8, 'TROCA') m
