CREATE OR REPLACE VIEW VwOpr_FinanceiroRegistraLanc AS
SELECT M.cRegistradoraAbertura,
       'E' AS Tipo,
       C.Descricao AS CentroCustoGrupo,
       C.Descricao AS CentroCustoDescricao,
       SUM(M.Credito) AS Valor
  FROM TbOpr_FinanceiroRegistraMov M
  LEFT JOIN TbCad_FinanceiroCentroCusto C ON C.cCentroCusto = M.cCentroCusto
 WHERE M.Credito > 0
 GROUP BY M.cRegistradoraAbertura, M.cCentroCusto, C.Descricao
UNION ALL
SELECT M.cRegistradoraAbertura,
       'S' AS Tipo,
       C.Descricao AS CentroCustoGrupo,
       C.Descricao AS CentroCustoDescricao,
       SUM(M.Debito) AS Valor
  FROM TbOpr_FinanceiroRegistraMov M
  LEFT JOIN TbCad_FinanceiroCentroCusto C ON C.cCentroCusto = M.cCentroCusto
 WHERE M.Debito > 0
 GROUP BY M.cRegistradoraAbertura, M.cCentroCusto, C.Descricao
GO
