/*
 * Builds a MusicManager on an AudioSource that has a default clip and one track, then checks track
 * switching, timed fades, volume and mute. It also checks that the enabled flag survives a restart
 * that keeps prefs.
 */
using Model;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MusicTests
    {
        public MusicTests() => Fresh.Start();

        static AudioSource Music()
        {
            AudioSource source = null;
            Engine.Build(() =>
            {
                source = new GameObject("music").AddComponent<AudioSource>();
                // 80000 samples at 8000 Hz make a 10 s clip.
                source.clip = AudioClip.Create("default", 80000, 1, 8000, false);
                source.gameObject.AddComponent<MusicManager>().tracks = new[] { AudioClip.Create("market", 80000, 1, 8000, false) };
            });
            return source;
        }

        [Fact]
        public void MusicTracksFadesVolumeMuteAndEnabledKept()
        {
            AudioSource source = Music();
            Assert.True(source.isPlaying && source.loop);
            MusicManager music = MusicManager.instance;
            music.Stop();
            music.playTrack(0);
            Assert.Equal(("market", true), (source.clip.name, source.isPlaying));
            // Index 3 is past the single track, and the test expects the default clip to be used.
            music.playTrack(3);
            Assert.Equal("default", source.clip.name);

            // A 1 s fade-out leaves the volume near 0.5 after 0.5 s; after 1.1 s playback has
            // stopped and the volume is back at 1.
            music.Stop(1f);
            Engine.Run(0.5f);
            Assert.Equal(0.5f, source.volume, 1);
            Engine.Run(0.6f);
            Assert.Equal((false, 1f), (source.isPlaying, source.volume));
            // A 1 s fade-in is expected to reach between 0.2 and 0.3 after 0.25 s and full volume
            // after 1.05 s.
            music.Play(1f);
            Engine.Run(0.25f);
            Assert.InRange(source.volume, 0.2f, 0.3f);
            Engine.Run(0.8f);
            Assert.Equal(1f, source.volume);

            music.setVolume(0.4f);
            music.mute();
            Assert.Equal((0.4f, true), (source.volume, source.mute));

            music.enabled(false);
            Assert.False(source.isPlaying);
            // keepPrefs keeps the disabled flag, so the rebuilt manager starts disabled and
            // silent.
            Fresh.Start(keepPrefs: true);
            source = Music();
            Assert.False(MusicManager.instance.isEnabled());
            Assert.False(source.isPlaying);
        }
    }
}
