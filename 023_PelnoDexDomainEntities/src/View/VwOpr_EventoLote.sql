-- An event's batches with the count of their tickets not cancelled.
CREATE OR REPLACE VIEW `VwOpr_EventoLote` AS
SELECT L.*, (SELECT COUNT(*) FROM `TbOpr_EventoIngresso` I WHERE I.`cEventoLote` = L.`cEventoLote` AND I.`IsCancelado` = 0) AS `QuantidadeLancada`
FROM `TbOpr_EventoLote` L
