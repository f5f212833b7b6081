/*
 * Holds the Brazilian Portuguese message catalog. LanguageManager.Get uses it only when the
 * selected language is exactly "pt-BR". Its keys must match the English catalog, which
 * LanguageManager.HaveLanguageParity checks by set equality. Placeholders must line up with the
 * English entries, because Get passes the same arguments whichever catalog is chosen.
 */
using System.Collections.Generic;

namespace TorreMex.UnrestrictedMineralPortals.Localization
{
    /// <summary>
    /// Static data only; nothing here chooses or formats a message.
    /// </summary>
    internal static class PortugueseBrazilMessages
    {
        /// <summary>
        /// Each entry keeps its English counterpart's placeholders: "marker.created" uses {0} and
        /// {1}, and "marker.duplicate" repeats {0}. Line breaks use "\n" as in the English text.
        /// The text contains accented characters, so the source file's encoding must keep them
        /// intact or players see garbled messages. A missing key here would show the raw key, not
        /// the English text, because Get only falls back to the key itself. A repeated key in this
        /// indexer initializer would silently overwrite the earlier entry.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, string> Values = new Dictionary<string, string>
        {
            ["command.invalid"] = "Comando inválido. Use /tp help para visualizar os comandos.",
            ["marker.empty"] = "Você ainda não possui marcadores.\nUse /tp create nomeMarcador para criar um.",
            ["marker.disabled"] = "Os marcadores de teletransporte estão desabilitados.",
            ["marker.multiplayer_disabled"] = "Os marcadores de teletransporte estão desabilitados neste servidor.",
            ["marker.player_unavailable"] = "O jogador local ou o mundo ainda não está disponível.",
            ["marker.in_progress"] = "Já existe um teletransporte em andamento.",
            ["marker.save_error"] = "Não foi possível salvar os marcadores. Consulte o LogOutput.log.",
            ["command.internal_error"] = "Ocorreu um erro interno ao processar o comando.",
            ["marker.created"] = "Marcador \"{0}\" criado com sucesso.\nPosição: {1}",
            ["marker.duplicate"] = "Já existe um marcador chamado \"{0}\".\nRemova-o primeiro com /tp delete {0}.",
            ["marker.removed"] = "Marcador \"{0}\" removido com sucesso.",
            ["marker.not_found"] = "Marcador \"{0}\" não encontrado.\nUse /tp list para visualizar seus marcadores.",
            ["marker.other_world"] = "O marcador \"{0}\" pertence a outro mundo e não pode ser usado aqui.",
            ["marker.limit"] = "Você atingiu o limite de {0} marcadores neste mundo.",
            ["marker.cooldown"] = "Aguarde {0} segundos para usar outro teletransporte.",
            ["marker.teleported"] = "Teletransportado para \"{0}\".",
            ["marker.list.header"] = "Seus marcadores: {0}",
            ["marker.other_world_count"] = "{0} marcador(es) existem em outros mundos.",
            ["command.reserved_name"] = "O nome \"{0}\" é reservado e não pode ser usado como marcador.",
            ["command.help.title"] = "Comandos de teletransporte",
            ["command.help.create"] = "/tp create nomeMarcador\nCria um marcador na posição e altitude atuais do jogador.",
            ["command.help.teleport"] = "/tp nomeMarcador\nTeletransporta para um marcador existente.",
            ["command.help.delete"] = "/tp delete nomeMarcador\nRemove um marcador criado pelo jogador atual.",
            ["command.help.list"] = "/tp list\nLista todos os marcadores do jogador no mundo atual.",
            ["command.help.help"] = "/tp help\nExibe esta lista de comandos.",
            ["command.help.player"] = "/tp player nomeJogador\nTeletransporta até outro jogador conectado no mesmo mundo.",
            ["command.help.autocomplete_tip"] = "Dica: pressione Tab enquanto digita o nome de um marcador ou jogador para usar o autocomplete.",
            ["teleport.player.success"] = "Teletransportado até o jogador \"{0}\".",
            ["teleport.player.not_found"] = "Jogador \"{0}\" não encontrado neste mundo.\nUse /tp player e pressione Tab para visualizar os jogadores disponíveis.",
            ["teleport.player.disconnected"] = "O jogador \"{0}\" não está mais conectado.",
            ["teleport.player.self"] = "Você não pode se teletransportar até si mesmo.",
            ["teleport.player.none_connected"] = "Não existem outros jogadores conectados neste mundo.",
            ["teleport.player.multiple_found"] = "Foram encontrados vários jogadores:\n\n{0}\n\nDigite um nome mais específico ou use Tab para completar.",
            ["teleport.player.multiple_item"] = "- {0}",
            ["teleport.player.name_required"] = "Informe o nome do jogador.\n\n/tp player nomeJogador",
            ["teleport.player.invalid_position"] = "Não foi possível obter uma posição válida para o jogador \"{0}\".",
            ["teleport.player.destination_blocked"] = "Não foi possível encontrar uma posição segura próxima ao jogador \"{0}\".",
            ["teleport.player.unavailable"] = "O teletransporte até jogadores não está disponível nesta versão do jogo.",
            ["teleport.player.feature_disabled"] = "O teletransporte até jogadores está desabilitado.",
            ["teleport.player.position_unavailable"] = "A posição do jogador \"{0}\" ainda não está disponível. Tente novamente em alguns segundos.",
            ["teleport.player.position_not_shared"] = "A posição do jogador \"{0}\" não está sendo compartilhada.",
            ["teleport.player.duplicate_name"] = "Existem vários jogadores chamados \"{0}\". Não foi possível determinar o destino com segurança."
        };
    }
}
