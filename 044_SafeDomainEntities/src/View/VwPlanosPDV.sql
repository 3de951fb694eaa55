-- The PDV's payment forms (PdvFinanceiroFormaPagamentoVW, the PDV server's FormaPagamento): the active sale plans
-- (Planos), under the names of both; the plan's PlanoECF names its payment means (VwMeiosPagamentoPDV).
CREATE OR REPLACE VIEW `VwPlanosPDV` AS
SELECT p.`Codigo` AS `Codigo`, p.`Codigo` AS `cFormaPagamento`, CAST(p.`PlanoECF` AS SIGNED) AS `PlanoECF`,
  CAST(p.`PlanoECF` AS SIGNED) AS `cMeioPagamento`, p.`Descricao` AS `Descricao`, p.`Qtd` AS `Qtd`, p.`Qtd` AS `QtdeParcelas`,
  p.`Dias` AS `Dias`, p.`Dias` AS `DiasEntreParcelas`, NULL AS `DiasFormula`, NULL AS `Formula`, 0 AS `Mensal`,
  0 AS `UsaMaxParcelas`, p.`Juros` AS `Juros`, p.`Juros` AS `AcrescimoPercentual`, 0 AS `PedirSenhaSuper`,
  0 AS `RequerSenhaSuper`, 0 AS `PermitePrecoAtacadoPDV`, 0 AS `PermitePrecoAtacado`,
  p.`Cartao` = 1 AND p.`CartaoIsDebito` = 1 AS `CartaoDebito`, p.`Cartao` = 1 AND p.`CartaoIsDebito` = 0 AS `CartaoCredito`
FROM `Planos` p
WHERE p.`Venda` = 1 AND p.`Inativo` = 0
