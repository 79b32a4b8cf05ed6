/*
 * Holds the state of an image download window: lists of top and detail image addresses, a SKU
 * image map, the total and downloaded counts, a save folder and folder name, and labels that show
 * both counts.
 */
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGatherImages
{
    public class FrmDownLoadImages : Form
    {
        /// <summary>
        /// No initializer, so both lists are null until assigned.
        /// </summary>
        private List<String> _topImages;
        private List<String> _detailImages;

        /// <summary>
        /// 拼多多下载SKU图，记录每一个规格图的SKU名称，用于拼多多的下载名称
        /// </summary>
        private Dictionary<string, string> _skuImages;
        /// <summary>
        /// 图片总数
        /// </summary>
        private int _imagesTotal;
        /// <summary>
        /// 成功下载数量
        /// </summary>
        private int _downloadTotal;
        private string _savePathFolder;
        private string _folderName;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private Label lbl_DownLoadTotal;
        private Label label2;
        private Label lbl_ImagesTotal;
        private Label label4;
    }
}
