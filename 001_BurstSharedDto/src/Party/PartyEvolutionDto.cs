/*
 * Plain data holder with no behavior that groups the evolution master records, user evolution
 * items and cost and character price tables for a party evolution.
 */
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Party
{
    public class PartyEvolutionDto
    {
        public EvolutionMasterDto[] EvolutionMasters { get; set; }
        /// <summary>
        /// Unlike the arrays around it, this is looked up by an int key.
        /// </summary>
        public Dictionary<int, CharacterMasterDto> AfterCharacterMasters { get; set; }
        public UserEquipEvolutionItemDto[] UserEquipEvolutionItems { get; set; }
        public EvolutionCostPriceMasterDto[] EvolutionCostPriceMasters { get; set; }
        public EvolutionCharacterPriceMasterDto[] EvolutionCharacterPriceMasters { get; set; }
    }

}
