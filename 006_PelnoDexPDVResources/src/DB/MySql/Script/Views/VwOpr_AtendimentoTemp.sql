CREATE OR REPLACE VIEW VwOpr_AtendimentoTemp AS
SELECT A.*,
       (SELECT COUNT(*) FROM TbOpr_AtendimentoItemTemp I
         WHERE I.cAtendimento = A.cAtendimento AND I.Tipo = A.Tipo AND I.IsCancelado = 0) AS TotalItens,
       (SELECT COALESCE(SUM(I.Quantidade), 0) FROM TbOpr_AtendimentoItemTemp I
         WHERE I.cAtendimento = A.cAtendimento AND I.Tipo = A.Tipo AND I.IsCancelado = 0) AS QuantidadeTotalItens,
       (SELECT COALESCE(SUM(I.PrecoTotalLiquido), 0) FROM TbOpr_AtendimentoItemTemp I
         WHERE I.cAtendimento = A.cAtendimento AND I.Tipo = A.Tipo AND I.IsCancelado = 0) AS ValorTotalItens,
       (SELECT COALESCE(SUM(F.Valor), 0) FROM TbOpr_AtendimentoFaturamTemp F
         WHERE F.cAtendimento = A.cAtendimento AND F.Tipo = A.Tipo) AS ValorTotalFaturamentos
  FROM TbOpr_AtendimentoTemp A
GO
