using System;
using System.Collections.Generic;

namespace MiraTec.ResourceHandler.PubDistrib
{
  /*
   This class parsed a string that contains multipart forms
   */
    public class MultipartParser{
        public MultipartParser(string content) {
            ContentStrings = null;
            Parse(content);
        }

        /// <summary>
        /// The first line is the boundary. Each part body is the text between the blank line after
        /// its headers and the next CRLF plus boundary. "--b\r\nH: v\r\n\r\nhello\r\n--b--" yields
        /// ["hello"]. Content with no CRLF leaves ContentStrings null.
        /// </summary>
        private void Parse (string content){
            int pos = content.IndexOf("\r\n"); 
            if (pos > -1){                              
                string startDelimiter = content.Substring(0, content.IndexOf("\r\n"));    
                ContentStrings = new List<string>();     
                
                int startContentDelimiter = content.IndexOf("\r\n\r\n");
                int endContentDelimiter =  content.IndexOf("\r\n"+startDelimiter, startContentDelimiter); 

                while(endContentDelimiter > 0)
                {
                    ContentStrings.Add(content.Substring(startContentDelimiter+"\r\n\r\n".Length, endContentDelimiter-startContentDelimiter-"\r\n\r\n".Length));
                    startContentDelimiter = content.IndexOf("\r\n\r\n", endContentDelimiter);
                    if (startContentDelimiter > 0){
                        endContentDelimiter =  content.IndexOf("\r\n"+startDelimiter, startContentDelimiter);
                    }else{
                        endContentDelimiter = -1;
                    }
                }
            }
        }
		
        public List<string> ContentStrings { get; private set; }
	}
}
