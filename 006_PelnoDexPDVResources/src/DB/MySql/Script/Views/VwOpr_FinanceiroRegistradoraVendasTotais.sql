CREATE OR REPLACE VIEW VwOpr_FinanceiroRegistVendaTtl AS
SELECT V.cRegistradoraAbertura,
       F.cMeioPagamento,
       M.Descricao AS MeioPagamentoDescricao,
       C.cRedeCartao,
       R.Descricao AS RedeCartaoDescricao,
       M.TEF AS IsTef,
       F.CartaoCredito AS IsCartaoCredito,
       M.Pix AS IsPix,
       CASE WHEN P.IdePix IS NULL THEN 0 ELSE 1 END AS IsPixDinamico,
       COUNT(DISTINCT P.cVenda) AS Contador,
       SUM(P.Valor) AS Valor,
       SUM(P.ValorIntegral) AS ValorBruto
  FROM TbOpr_VendaPagamento P
  JOIN TbOpr_Venda V ON V.cVenda = P.cVenda
  JOIN TbCad_FinanceiroFormaPagamento F ON F.cFormaPagamento = P.cFormaPagamento
  JOIN TbCad_FinanceiroMeioPagamento M ON M.cMeioPagamento = F.cMeioPagamento
  LEFT JOIN TbOpr_VendaPagamentoCartao C ON C.cVenda = P.cVenda AND C.cFormaPagamento = P.cFormaPagamento AND C.cVendaPagamento = P.cVendaPagamento
  LEFT JOIN TbCad_FinanceiroRedeCartao R ON R.cRedeCartao = C.cRedeCartao
 WHERE V.Estado NOT IN (0, 2)
 GROUP BY V.cRegistradoraAbertura, F.cMeioPagamento, M.Descricao, C.cRedeCartao, R.Descricao, M.TEF, F.CartaoCredito, M.Pix,
          CASE WHEN P.IdePix IS NULL THEN 0 ELSE 1 END
GO
