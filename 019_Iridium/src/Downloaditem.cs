/*
 * Turns captured media URLs into list-view rows, downloads each row's parts with WebClient and
 * then joins or converts them with ffmpeg. CreateOrUpdateDownloadItem sorts a URL by its host or
 * pattern and derives a key kept in the row's Name, so a later URL for the same media fills in the
 * missing audio or video URL of the existing row. Download calls GenerateDownloadChunks to turn
 * those URLs into chunks, video first and audio second, starts one async WebClient per chunk, and
 * calls Merge after the last completion. Merge picks a routine by Kind, and those routines expect
 * the video chunk at index 0 and the audio chunk at index 1. The static counter cnt is shared by
 * every item and prefixes every downloaded and temporary filename.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Text;

namespace Iridium
{
    /// <summary>
    /// One file to fetch for an item; Percent is written by progress events, while Exception and
    /// Cancelled are written by the completion handler in Download.
    /// </summary>
    public class DownloadChunk
    {
        /// <summary>
        /// Set by GenerateDownloadChunks; Download reads it to drop video chunks when only audio is
        /// wanted.
        /// </summary>
        public DownloadPartKind Kind;

        public string Url;

        /// <summary>
        /// Assigned in Download before the transfer starts; the merge routines later read, delete
        /// and rename these paths.
        /// </summary>
        public string Filename;
        public int Percent;
        public Exception Exception;
        public bool Cancelled;
    }

    /// <summary>
    /// Name holds the derived key used for lookups; subitem 1 shows progress and subitem 2 the
    /// URLs.
    /// </summary>
    public class Downloaditem : ListViewItem
    {
        public ItemKind Kind;

        public string Title;

        /// <summary>
        /// Either URL may be null; the Vimeo, Yahoo and Mp4 branches set only this one.
        /// </summary>
        public string VideoUrlBase;

        public string AudioUrlBase;

        /// <summary>
        /// Cleared and rebuilt on every Download call.
        /// </summary>
        public List<DownloadChunk> DownloadChunks = new List<DownloadChunk>();

        /// <summary>
        /// Cleared when Download starts, set when any chunk reports cancellation, and checked by
        /// progress handlers to cancel the other transfers.
        /// </summary>
        public bool cancelled;
        /// <summary>
        /// Incremented for each chunk file and temp file and not reset here, so prefixes stay
        /// distinct across items within a run.
        /// </summary>
        public static int cnt;

        /// <summary>
        /// Two extra subitems make indices 1 and 2 valid for UpdateProgressUI and UpdateUI.
        /// </summary>
        public Downloaditem()
        {
            SubItems.Add("");

            SubItems.Add("");
        }

        /// <summary>
        /// Returns the matching or newly added row, or null when the URL fits no branch; the
        /// branches are tried in order, so a URL caught by an earlier host test never reaches the
        /// generic extension test.
        /// </summary>
        public static Downloaditem CreateOrUpdateDownloadItem(string url, string title, ListView list)
        {
            //Youtube DASH audio and video streams share the same upn key
            if (url.Contains("videoplayback?"))
            {
                // The upn value is the key shared by the audio and video streams of one video, and
                // the mime value decides which of the two this URL is.
                var key = Utils.GetUrlParamValue(url, "upn");
                var isVideo = Utils.GetUrlParamValue(url, "mime").Contains("video");

                var item = list.Items.Cast<Downloaditem>().FirstOrDefault(i => i.Name == key);
                if (item == null)
                {
                    // Rewrites the range parameter's value; a URL without that parameter is only
                    // rebuilt from its parts.
                    url = ReplaceUrlPart(url, "range", "0-9999999999");
                    item = new Downloaditem()
                    {
                        Kind = ItemKind.Youtube,

                        Name = key,

                        Title = title,

                        ImageIndex = list.LargeImageList.Images.Keys.IndexOf(ItemKind.Youtube.ToString()),

                        AudioUrlBase = isVideo ? null : url,
                        VideoUrlBase = isVideo ? url : null,
                    };
                    list.Items.Add(item);
                    item.UpdateUI();
                }
                else
                {
                    // Here the newest URL always overwrites the stored one, unlike the TED branch,
                    // which keeps the first.
                    if (isVideo)
                    {
                        item.VideoUrlBase = ReplaceUrlPart(url, "range", "0-9999999999");
                        item.UpdateUI();
                    }
                    else
                    {
                        item.AudioUrlBase = ReplaceUrlPart(url, "range", "0-9999999999");
                        item.UpdateUI();
                    }
                }
                return item;
            }

            //TED DASH VIDEO stream is separated files of audio and video, we need save both and combine with ffmpeg
            else if (url.Contains("tedcdn.com/talk"))
            {
                // Example: "a-b-c.ts" becomes "a-b-c." after ChangeExtension (the dot stays),
                // splits into "a", "b", "c." and gives key "ac.", so files differing only in the
                // middle segment share a row.
                var name = Path.GetFileName(new Uri(url).AbsolutePath);
                var split = Path.ChangeExtension(name, "").Split('-');
                // A name with fewer than three dash-separated segments makes split[2] throw
                // IndexOutOfRangeException.
                var key = split[0] + split[2];
                // Only ".ts" files count as video; every other TED file is stored as audio.
                var isVideo = name.EndsWith(".ts");


                var item = GetDownloadItemByKey(key, list);
                if (item == null)
                {
                    // TED URLs carry their range in a "bytes" parameter rather than "range".
                    url = ReplaceUrlPart(url, "bytes", "0-9999999999");
                    item = new Downloaditem()
                    {
                        Kind = ItemKind.Ted,

                        Name = key,

                        Title = title,

                        ImageIndex = list.LargeImageList.Images.Keys.IndexOf(ItemKind.Ted.ToString()),

                        AudioUrlBase = isVideo ? null : url,
                        VideoUrlBase = isVideo ? url : null,
                    };
                    list.Items.Add(item);
                    item.UpdateUI();
                }
                else
                {
                    // A URL of a type that is already stored is ignored.
                    if (isVideo && item.VideoUrlBase == null)
                    {
                        item.VideoUrlBase = ReplaceUrlPart(url, "bytes", "0-9999999999");
                        item.UpdateUI();
                    }
                    else if (!isVideo && item.AudioUrlBase == null)
                    {
                        item.AudioUrlBase = ReplaceUrlPart(url, "bytes", "0-9999999999");
                        item.UpdateUI();
                    }
                }

                return item;
            }
            //VIMEO DASH VIDEO stream is single file
            else if (url.Contains("vimeocdn.com/"))
            {
                // The whole URL is the key, so only an exact repeat finds the existing row.
                var key = url;

                var item = GetDownloadItemByKey(key, list);
                if (item == null)
                {
                    item = new Downloaditem()
                    {
                        Kind = ItemKind.Vimeo,

                        Name = key,

                        Title = title,

                        ImageIndex = list.LargeImageList.Images.Keys.IndexOf(ItemKind.Vimeo.ToString()),

                        VideoUrlBase = url,
                    };
                    list.Items.Add(item);
                    item.UpdateUI();
                }
                return item;
            }


            //Yahoo video url contains underscores in filename, allegedly with pattern "^file_[0-9 ]+.mp4$"
            else if (url.Contains("vpg.cdn.yimg.com/"))
            {
                // Example: "clip_12_34.mp4" becomes "clip_12_34.", and cutting after the last
                // underscore gives "clip_12_", so URLs that differ only after that underscore
                // share one row.
                var key = Path.ChangeExtension(Path.GetFileName(url), "");
                key = key.Substring(0, key.LastIndexOf("_") + 1);
                var item = GetDownloadItemByKey(key, list);
                if (item == null)
                {
                    item = new Downloaditem()
                    {
                        Kind = ItemKind.Yahoo,

                        Name = key,

                        Title = title,

                        ImageIndex = list.LargeImageList.Images.Keys.IndexOf(ItemKind.Youtube.ToString()),

                        VideoUrlBase = url,
                    };
                    list.Items.Add(item);
                    item.UpdateUI();
                    return item;
                }
                else
                {
                    return item;
                }

            }

            //MP4    
            else if (url.Contains(".mp4") || url.Contains(".flv") || url.Contains(".ogv"))
            {
                var key = url;

                var item = GetDownloadItemByKey(key, list);
                if (item == null)
                {
                    item = new Downloaditem()
                    {
                        Kind = ItemKind.Mp4,

                        Name = key,

                        Title = title,

                        ImageIndex = list.LargeImageList.Images.Keys.IndexOf(ItemKind.Youtube.ToString()),

                        VideoUrlBase = url,
                    };
                    list.Items.Add(item);
                    item.UpdateUI();
                    return item;
                }
                else
                {
                    return item;
                }
            }
            // Callers must handle null for unrecognised URLs.
            return null;
        }
        public static Downloaditem GetDownloadItemByKey(string key, ListView list)
        {
            return list.Items.Cast<Downloaditem>().FirstOrDefault(i => i.Name == key);
        }

        /// <summary>
        /// Treats parts[0] as the address before '?' and the remaining parts as name=value pairs,
        /// replaces the first pair whose name matches, then joins them back with '&amp;'.
        /// </summary>
        static string ReplaceUrlPart(string url, string paramName, string paramValue)
        {
            var parts = Utils.GetUrlParts(url);
            var item = parts.FirstOrDefault(s => s.StartsWith(paramName + "="));
            if (item != null)
            {
                // Only the first pair with that name is replaced; later duplicates are kept
                // unchanged.
                parts[Array.IndexOf(parts, parts.AsQueryable().First(s => s.StartsWith(paramName + "=")))] = paramName + "=" + paramValue;
            }
            url = parts[0] + "?" + string.Join("&", parts.Skip(1));
            return url;
        }

        internal void UpdateUI()
        {
            // Setting ImageKey replaces the ImageIndex given at creation, so the icon follows
            // Kind.
            ImageKey = Kind.ToString();
            Text = Title;
            // Both URLs are shown on two lines only when both exist.
            var newline = (VideoUrlBase != null && AudioUrlBase != null) ? Environment.NewLine : "";
            SubItems[2].Text = VideoUrlBase + newline + AudioUrlBase;
            UpdateProgressUI();
        }

        internal void UpdateProgressUI()
        {
            var state = "";
            if (this.cancelled)
            {
                state = "Aborted";
            }
            else
            {
                // Integer average of chunk percents: chunks at 100 and 45 give 145 / 2 = 72, shown
                // as "72%"; "-" appears before any chunk exists.
                state = DownloadChunks.Count > 0 ? DownloadChunks.Sum(p => p.Percent) / DownloadChunks.Count + "%" : "-";
            }

            SubItems[1].Text = state;
        }

        /// <summary>
        /// Rebuilds the chunks, trims them for audio-only, starts every transfer at once and
        /// returns immediately, leaving the completion handlers to trigger the merge.
        /// </summary>
        public void Download(bool onlyAudio)
        {
            this.cancelled = false;
            GenerateDownloadChunks();
            // Video is removed only when an audio chunk exists, so a video-only item keeps its
            // file at index 0 for ProcessOnlyAudio to extract audio from.
            if (onlyAudio && DownloadChunks.Any(chunk=>chunk.Kind == DownloadPartKind.Audio))
            {             
                // Walking backwards keeps RemoveAt from shifting items not yet checked.
                for (int i = DownloadChunks.Count - 1; i > -1; i--)
                    if (DownloadChunks[i].Kind == DownloadPartKind.Video)
                        DownloadChunks.RemoveAt(i);
            }

            // Both locals are captured by every completion handler; error keeps the last failure
            // reported.
            Exception error = null;
            var processedCount = 0;
            // Runs once per finished chunk and acts only when the count reaches the chunk total,
            // showing the error or merging.
            Action afterEachDownload = () =>
            {
                // Runs once per finished chunk; the error message or the merge happens only after
                // the last one.
                if (this.cancelled)
                {
                    return;
                }
                else
                if (processedCount == DownloadChunks.Count)
                {
                    if (error != null)
                        MessageBox.Show("Error Downloading " + Text);
                    else
                        Merge(onlyAudio);
                }
                
            };
            // Each chunk gets its own WebClient, and every download is started before any of them
            // finishes.
            DownloadChunks.ForEach(d =>
            {
                //filenames are number as prefix for non based merging

                d.Filename = Path.Combine(Properties.Settings.Default.DownloadPath, (cnt++) + "_" + Utils.GetValidFileName(this) + Utils.GetFileExtensionFromUrl(d.Url));
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (o, args) =>
                    {
                        d.Percent = args.ProgressPercentage;
                        // BeginInvoke queues the progress refresh on the ListView's thread without
                        // waiting for it.
                        this.ListView.BeginInvoke(new MethodInvoker(UpdateProgressUI));
                        // Cancellation spreads: once any chunk is cancelled, the others cancel at
                        // their next progress event.
                        if (this.cancelled)
                            client?.CancelAsync();
                    };
                    client.DownloadFileCompleted += (sender, args) =>
                    {
                        if (args.Cancelled)
                        {
                            this.cancelled = true;
                            d.Cancelled = true;
                        }
                        // Errors that arrive after cancellation are not recorded, so no error
                        // message follows an abort.
                        if (args.Error != null && !cancelled)
                        {
                            error = args.Error;
                            d.Exception = args.Error;
                        }

                        // Success, error and cancellation all count, so the last chunk to finish
                        // always reaches the check.
                        processedCount++;
                        afterEachDownload();
                        
                    };
                    client.DownloadFileAsync(new Uri(d.Url), d.Filename);
                }
            });
        }

        /// <summary>
        /// Adds video before audio, which fixes the indices the merge routines read; Yahoo yields
        /// no chunks, so Download starts nothing for it and no merge runs.
        /// </summary>
        private void GenerateDownloadChunks()
        {
            this.DownloadChunks.Clear();
            switch (Kind)
            {
                case ItemKind.Mp4:
                case ItemKind.Youtube:                              
                case ItemKind.Vimeo:
                case ItemKind.Ted:
                    {
                        if (VideoUrlBase != null)
                        {
                            DownloadChunks.Add(new DownloadChunk()
                            {
                                Kind = DownloadPartKind.Video,
                                Url = VideoUrlBase
                            });
                        }

                        if (AudioUrlBase != null)
                        {
                            DownloadChunks.Add(new DownloadChunk()
                            {
                                Kind = DownloadPartKind.Audio,
                                Url = AudioUrlBase
                            });
                        }

                        break;
                    }
                case ItemKind.Yahoo:
                    break;

            }
        }

       /// <summary>
       /// Vimeo and Mp4 fall to MergeDefault.
       /// </summary>
       private void Merge(bool onlyAudio)
        {
            switch (Kind)
            {
                case ItemKind.Youtube:
                    MergeYoutube(onlyAudio);
                    break;
                    case ItemKind.Ted:
                    MergeTED(onlyAudio);
                    break;
                case ItemKind.Yahoo:
                    MergeYahoo(onlyAudio);
                    break;
                default:
                    MergeDefault(onlyAudio);
                    break; ;
            }

        }
        /// <summary>
        /// Runs ffmpeg on chunk 0 to write an mp3 of its audio stream to a temp file, blocking
        /// until it exits; on success a background thread waits one second, deletes the source and
        /// renames the temp file to the source name with ".mp3".
        /// </summary>
        private void ProcessOnlyAudio()
        {
            var outFile = Path.Combine(Properties.Settings.Default.DownloadPath, (cnt++) + "_tmp.mp3");

            Process process = new Process();
            process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            process.StartInfo.Arguments = "-i \"" + DownloadChunks[0].Filename + "\" -q:a 3 -map a \"" + outFile + "\"";
            process.Start();
            process.WaitForExit();
            // On failure the downloaded file stays and the row text gets a prefix and turns red.
            if (process.ExitCode != 0)
            {
                MessageBox.Show("Unable to extract audio. '" + process.StartInfo.FileName + " "+ process.StartInfo.Arguments, "Error converting audio");
                this.Text = "Conversion Error " + this.Text;
                this.ForeColor = Color.Red;
                return;
            }

            //cleanup
            new Thread(() =>
            {
                Thread.Sleep(1000);
                File.Delete(DownloadChunks[0].Filename);
                File.Move(outFile, Path.ChangeExtension(DownloadChunks[0].Filename, ".mp3"));
            }).Start();
        }
        /// <summary>
        /// Muxes the video and audio chunks with stream copy (no re-encoding); a single chunk
        /// leaves nothing to join.
        /// </summary>
        public void MergeYoutube(bool onlyAudio)
        {
            if (onlyAudio)
            {
                ProcessOnlyAudio();
                return;
            }
          
            if (DownloadChunks.Count == 1)
                return;

            //Video is in first argument, audio in the second
            var outFile = Path.Combine(Properties.Settings.Default.DownloadPath,(cnt++) +"_tmp.webm");

            Process process = new Process();
            process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            process.StartInfo.Arguments = "-i \"" + DownloadChunks[0].Filename + "\" -i  \"" + DownloadChunks[1].Filename + "\"  -acodec copy -vcodec copy \"" + outFile + "\"";
            process.Start();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                MessageBox.Show("Unable to convert video. '" + process.StartInfo.FileName + " " + process.StartInfo.Arguments, "Error creating video");
                this.Text = "Conversion Error " + this.Text;
                this.ForeColor = Color.Red;
                return;
            }

            //cleanup
            new Thread(() =>
            {
                Thread.Sleep(1000);
                File.Delete(DownloadChunks[0].Filename);
                File.Delete(DownloadChunks[1].Filename);
                // The joined file takes the video chunk's filename, so its extension comes from
                // the video URL.
                File.Move(outFile, DownloadChunks[0].Filename);
            }).Start();
        }

        /// <summary>
        /// Re-encodes the TED audio first, then muxes it with the video the same way MergeYoutube
        /// does.
        /// </summary>
        public void MergeTED(bool onlyAudio)
        {
            if (onlyAudio)
            {
                ProcessOnlyAudio();
                return;
            }
            if (DownloadChunks.Count == 1)
                return;
            //Problematic audio adjust

            var outAudio = Path.Combine(Properties.Settings.Default.DownloadPath, (cnt++) + "_tmp.aac");

            Process proces = new Process();
            proces.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            // Re-encodes the audio at tempo 1.0, rewriting the stream without changing its speed,
            // then replaces the original audio file when the re-encode succeeds.
            proces.StartInfo.Arguments = "-i \"" + DownloadChunks[1].Filename + "\" -filter:a atempo=\"1.0\" \"" + outAudio + "\"";
            proces.Start();
            proces.WaitForExit();
            // If the re-encode fails the original audio file stays and the mux still runs on it.
            if (proces.ExitCode == 0)
            {
                // Sleeps on the calling thread for one second before replacing the audio file.
                Thread.Sleep(1000);
                File.Delete(DownloadChunks[1].Filename);
                File.Move(outAudio, DownloadChunks[1].Filename);
            }
           
         
            //Video is in first argument, AAC in the second
            var outFile = Path.Combine(Properties.Settings.Default.DownloadPath, (cnt++) + "_tmp.ts");

            Process process = new Process();
            process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            process.StartInfo.Arguments = "-i \"" + DownloadChunks[0].Filename + "\" -i  \"" + DownloadChunks[1].Filename + "\"  -acodec copy -vcodec copy \"" + outFile + "\"";
            process.Start();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                MessageBox.Show("Unable to convert video. '" + process.StartInfo.FileName + " " + process.StartInfo.Arguments, "Error creating video");
                this.Text = "Conversion Error " + this.Text;
                this.ForeColor = Color.Red;
                return;
            }

            //cleanup
            new Thread(() =>
            {
                Thread.Sleep(1000);
                File.Delete(DownloadChunks[0].Filename);
                File.Delete(DownloadChunks[1].Filename);
                File.Move(outFile, DownloadChunks[0].Filename);
            }).Start();
        }
        /// <summary>
        /// Does nothing, so Yahoo items go through no conversion even for audio-only.
        /// </summary>
        public void MergeYahoo(bool onlyAudio)
        {
          
        }
        /// <summary>
        /// Without audio-only the downloaded file is left as downloaded.
        /// </summary>
        public void MergeDefault(bool onlyAudio)
        {
            if(onlyAudio)
                ProcessOnlyAudio();
        }
        /// <summary>
        /// Starts VPlayer.exe with the video URL, or the audio URL when there is no video, plus the
        /// audio URL as a second argument when both exist, without waiting for it.
        /// </summary>
        public void Preview()
        {
            Process process = new Process();
            process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "VPlayer.exe";
            var video = VideoUrlBase != null ? VideoUrlBase : this.AudioUrlBase;
            process.StartInfo.Arguments = QuoteArgument(video);
            if (VideoUrlBase != null && AudioUrlBase != null)
            {
                process.StartInfo.Arguments += " " + QuoteArgument(this.AudioUrlBase);
            }
            process.Start();
        }

        /// <summary>
        /// Quotes a value so the Windows argument parser reads it back unchanged; a null value
        /// gives an empty quoted argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in value ?? "")
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled and one more escapes the quote, so a\"b
                // becomes a\\\"b; before any other character they are kept as they are.
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled because the closing quote follows: C:\dir\ becomes
            // "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }

   
  
}
