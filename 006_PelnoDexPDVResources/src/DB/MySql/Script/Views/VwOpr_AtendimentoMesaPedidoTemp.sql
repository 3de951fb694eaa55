CREATE OR REPLACE VIEW VwOpr_AtendimentoMesaPedidoTemp AS
SELECT I.*,
       P.DataHoraEnvio,
       P.DataHoraImpressao
  FROM VwOpr_AtendimentoItemTemp I
  LEFT JOIN TbOpr_AtendimentoMesaPedidoTemp P ON P.cAtendimentoMesaPedido = I.cAtendimentoMesaPedido AND P.cAtendimento = I.cAtendimento
GO
