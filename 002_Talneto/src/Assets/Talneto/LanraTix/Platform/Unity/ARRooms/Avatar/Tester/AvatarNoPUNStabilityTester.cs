/*
 * Stress-tests avatar generation without networking by spawning randomly dressed avatars and
 * letting each one destroy itself after a random lifetime. Update counts down a cooldown. When the
 * cooldown expires and fewer avatars are alive than there are spawn locations, it asks the
 * generator for an avatar with a random code, body type, haircut and colours. The generator's
 * callback places the result at a random spawn point, shows it and attaches TimedDestruction,
 * whose static LiveAvatars counter caps the population. Awake clears that counter because a static
 * keeps its value across scene loads.
 */
using System.Collections.Generic;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Tester
{
    public class AvatarNoPUNStabilityTester : MonoBehaviour
    {
        public AvatarGeneratorService GeneratorService;

        private List<string> AvatarCodes = new()
        {
            "86072e1c-938f-48bf-a3dc-8d98a4cd448a",
            "dcdebbbc-b462-486c-955b-ca37e4cbcced",
            "675c0027-18d7-497e-9e3c-b08d01fc0ff2",
            "d4e7cdba-f204-4607-81bb-b7ffff0ea67b",
            "e0a01368-42ee-4938-a6c5-bb20b0c9e94d",
            "22c1a06f-b0f9-4c9e-a9eb-0d1fa50c4362",
            "006362d9-4a50-4209-96aa-dfcad22825e1",
            "783ef6e1-b2d0-47ca-8977-00e6b58fa02e",
            "5e211997-dcb9-4733-bac0-2a5324283f6a",
            "46991580-0a2f-45d3-a98c-27431f48088f",
            "ac8ddee9-8544-4159-9285-0ab30e270f64",
            "d13ebaf8-f8eb-4ecd-99fd-343b1182cfdf",
            "1766795d-fa94-4171-b80c-7595ae12cf9b",
            "543e9384-582a-4f52-8482-1f31ed0547cd",
            "442dd8e4-58e4-4fc2-90db-3714b3d24dc9",
            "2595ea7e-ff54-42f8-9894-e563d7f566cf"
        };
        public List<Transform> SpawnLocations = new();
        public bool LoadHair = false;

        private float m_minLifeTime = 5;
        private float m_maxLifeTime = 15;

        private float m_cd = 0;

        private List<string> m_haircuts = new()
        {
            "base/male_NewSea_J082m",
            "base/male_NewSea_J003m",
            "base/male_makehuman_short02",
            "base/female_NewSea_J096f",
            "base/female_NewSea_J086f",
            "base/female_NewSea_J123f",
            "facegen/facegen_cowlick2",
            "facegen/facegen_mid_length_messy",
            "facegen/facegen_high_volume_brushed_up",
            "facegen/facegen_bob_parted",
            "facegen/facegen_long_bob",
            "facegen/facegen_man_bun",
            "facegen/facegen_very_long",
            "facegen/facegen_short",
            "facegen/facegen_top_knot",
            "facegen/facegen_crew_cut",
            "facegen/facegen_wavy_shag",
            "facegen/facegen_pigtails",
            "facegen/facegen_classic_side_part",
            "facegen/facegen_short_parted",
            "facegen/facegen_balding",
            "facegen/facegen_crew_cut3",
            "facegen/facegen_crew_cut2",
            "facegen/facegen_ponytail",
            "facegen/facegen_curtained_hair"
        };

        private void Awake()
        {
            TimedDestruction.LiveAvatars = 0;

            if (GeneratorService == null)
            {
                // Falls back to a generator on the same GameObject when none was assigned in the
                // Inspector.
                GeneratorService = GetComponent<AvatarGeneratorService>();
            }
        }

        public void Update()
        {
            m_cd -= Time.deltaTime;

            if (m_cd < 0)
            {
                // With no spawn locations Count is 0, so nothing is ever spawned. LiveAvatars
                // rises only when TimedDestruction.Start runs after an avatar has been placed.
                if (TimedDestruction.LiveAvatars < SpawnLocations.Count)
                {
                    // The int overload of Random.Range excludes its maximum, so i covers every
                    // index from 0 to Count-1.
                    var i = Random.Range(0, AvatarCodes.Count);
                    GenerateAvatar(AvatarCodes[i]);
                }

                // The next check waits one fifteenth of the lifetime range, between about 0.33 s
                // (5/15) and 1 s (15/15), so spawns are attempted far more often than avatars
                // expire.
                m_cd = Random.Range(m_minLifeTime / 15, m_maxLifeTime / 15);
            }
        }

        private void GenerateAvatar(string code)
        {
            var avatarModel = new AvatarModel()
            {
                AvatarCode = code,
                BodyType = GetBodyType().ToString(),
                HairStyle = GetRandomHaircut(),
                ClothingColor = Random.ColorHSV().ToColorModel(),
                HairColor = Random.ColorHSV().ToColorModel(),
                SkinColor = Random.ColorHSV().ToColorModel(),
            };

            GeneratorService.GenerateAvatar(avatarModel, (avatarReferences) =>
            {
                // A location is drawn independently for each avatar, so two live avatars can land
                // on the same spawn point.
                var locationIdx = Random.Range(0, SpawnLocations.Count);
                avatarReferences.transform.position = SpawnLocations[locationIdx].transform.position;
                avatarReferences.gameObject.SetActive(true);

                var td = avatarReferences.gameObject.AddComponent<TimedDestruction>();
                // Lifetime is between 5 and 15 seconds; Timer is set right after AddComponent,
                // before the component's Start copies it.
                td.Timer = Random.Range(m_minLifeTime, m_maxLifeTime);

                // Turns the avatar 180 degrees about Y after placement, so it faces the opposite
                // way from its default forward.
                avatarReferences.transform.localEulerAngles = new Vector3(0, 180, 0);
                avatarReferences.GetComponent<AvatarReferences>().PlaceholderHead.SetActive(true);
            }, false);
        }

        private BodyType GetBodyType()
        {
            // Random.value lies in 0..1, so Female and Male come out with about equal odds.
            if (Random.value > 0.5f)
            {
                return BodyType.Female;
            }

            return BodyType.Male;
        }

        private string GetRandomHaircut()
        {
            // With LoadHair off, every avatar gets the "Bald" style and the haircut list is never
            // consulted.
            if (!LoadHair)
            {
                return "Bald";
            }

            var i = Random.Range(0, m_haircuts.Count);
            return m_haircuts[i];
        }
    }
}
