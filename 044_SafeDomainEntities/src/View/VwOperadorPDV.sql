-- The PDV operators (PdvOperadorVW, the PDV server's Operador): each active salesperson (Vendedor) with a register,
-- the cash account in its Caixa; the operator's treasury is the account that register closes into (CaixaFechamento).
CREATE OR REPLACE VIEW `VwOperadorPDV` AS
SELECT v.`Codigo` AS `cOperador`, v.`Descricao` AS `Nome`, v.`Senha` AS `Senha`, v.`Codigo` AS `cVendedor`,
  c.`Codigo` AS `cRegistradora`, c.`CaixaFechamento` AS `cTesouraria`
FROM `Vendedor` v
INNER JOIN `CaixaConta` c ON c.`Codigo` = v.`Caixa`
WHERE v.`Inativo` = 0
