using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace DatabaseFileExtension
{
    public partial class Form1 : Form
    {
        private Label label1;
        private TextBox textBox1;
        private Button button1;
        private Label label2;
        private Label label3;
        private TextBox textBox2;
        private Label label4;
        private TextBox textBox3;
        private Label label5;
        private TextBox textBox4;
        private Button button2;
        private Label label6;
        private Button button3;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label label7;
        private Button button4;
        private OpenFileDialog openFileDialog1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            textBox1 = new TextBox();
            button1 = new Button();
            label2 = new Label();
            label3 = new Label();
            textBox2 = new TextBox();
            label4 = new Label();
            textBox3 = new TextBox();
            label5 = new Label();
            textBox4 = new TextBox();
            button2 = new Button();
            label6 = new Label();
            button3 = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            label7 = new Label();
            button4 = new Button();
            openFileDialog1 = new OpenFileDialog();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(19, 117);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(89, 13);
            label1.TabIndex = 0;
            label1.Text = "Connection string";
            // 
            // textBox1
            // 
            textBox1.Location = new System.Drawing.Point(130, 118);
            textBox1.Name = "textBox1";
            textBox1.Size = new System.Drawing.Size(358, 20);
            textBox1.TabIndex = 1;
            textBox1.Text = "Driver=SQLite3;Database=Sample.db;NoCreat=1;";
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(505, 117);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(49, 20);
            button1.TabIndex = 2;
            button1.Text = "Test";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(94, 40);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(403, 32);
            label2.TabIndex = 3;
            label2.Text = "lndt file extension is suggested as a way to connect to database and investigate possible copyright issues.\r\n";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(19, 173);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(307, 13);
            label3.TabIndex = 4;
            label3.Text = "SQL to generate files from  (for example : Select * from myTable)";
            // 
            // textBox2
            // 
            textBox2.Location = new System.Drawing.Point(133, 199);
            textBox2.Multiline = true;
            textBox2.Name = "textBox2";
            textBox2.Size = new System.Drawing.Size(356, 41);
            textBox2.TabIndex = 5;
            textBox2.Text = "Select * from myTable";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(19, 273);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(156, 13);
            label4.TabIndex = 6;
            label4.Text = "Identity Column (for example ID)";
            // 
            // textBox3
            // 
            textBox3.Location = new System.Drawing.Point(135, 289);
            textBox3.Name = "textBox3";
            textBox3.Size = new System.Drawing.Size(142, 20);
            textBox3.TabIndex = 7;
            textBox3.Text = "ID";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(19, 343);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(190, 13);
            label5.TabIndex = 8;
            label5.Text = "Directory where to write generated files";
            // 
            // textBox4
            // 
            textBox4.Location = new System.Drawing.Point(136, 359);
            textBox4.Name = "textBox4";
            textBox4.Size = new System.Drawing.Size(352, 20);
            textBox4.TabIndex = 9;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(504, 359);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(50, 20);
            button2.TabIndex = 10;
            button2.Text = "Browse";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // label6
            // 
            label6.Location = new System.Drawing.Point(94, 401);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(395, 45);
            label6.TabIndex = 11;
            label6.Text = "For each record of your SQL query will be generated lndt file.  When Copyright Guard scans lndt file it will not read it usual way but open database and finding the record instead";
            // 
            // button3
            // 
            button3.Location = new System.Drawing.Point(136, 449);
            button3.Name = "button3";
            button3.Size = new System.Drawing.Size(165, 24);
            button3.TabIndex = 12;
            button3.Text = "Generate Files";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // label7
            // 
            label7.Location = new System.Drawing.Point(238, 485);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(155, 17);
            label7.TabIndex = 13;
            // 
            // button4
            // 
            button4.Location = new System.Drawing.Point(326, 449);
            button4.Name = "button4";
            button4.Size = new System.Drawing.Size(162, 24);
            button4.TabIndex = 14;
            button4.Text = "Test File";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new EventHandler(button4_Click);
            // 
            // openFileDialog1
            // 
            openFileDialog1.DefaultExt = "lndt";
            openFileDialog1.Filter = "lndt|*.lndt";
            openFileDialog1.SupportMultiDottedExtensions = true;
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(575, 503);
            Controls.Add(button4);
            Controls.Add(label7);
            Controls.Add(button3);
            Controls.Add(label6);
            Controls.Add(button2);
            Controls.Add(textBox4);
            Controls.Add(label5);
            Controls.Add(textBox3);
            Controls.Add(label4);
            Controls.Add(textBox2);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(button1);
            Controls.Add(textBox1);
            Controls.Add(label1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Copyright Guard  for data in the Database - Generate lndt files";
            Load += new EventHandler(Form1_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
    }
}
